/*
 * Holds the targeting settings of a rule, read and written with protobuf-net, and prints the
 * fields that matter for the chosen Mode. The ProtoMember numbers are wire tags, not positions, so
 * each field's number must stay fixed for previously stored data to load.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace TrollsModel.Rules
{
    /// <summary>
    /// SkipConstructor makes protobuf-net create instances without running the constructor, so the
    /// initializers of FrontRange, Width and Height apply only to objects built with new.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class TargetingRule
    {
        [ProtoMember(1)] public TargetingType Mode;
        [ProtoMember(2)] public UnitSideTargeting Side;
        [ProtoMember(5)] public float BackRange;
        [ProtoMember(6)] public float FrontRange = 1;
        [ProtoMember(7)] public float Width = 1;
        [ProtoMember(8)] public int Height = 1;
        [ProtoMember(10)] public TargetingFlag VisualFlags;
        [ProtoMember(11)] public TargetingSelectionType Selection;
        [ProtoMember(12)] public RelativeTargetingType CenterAt;
        [ProtoMember(14)] public List<string> Categories { get; set; }
        [ProtoMember(15)] public FxRule Fx { get; set; }
        [ProtoMember(16)] public bool RowLock { get; set; }
        [ProtoMember(17)] public bool ColumnLock { get; set; }
        [ProtoMember(18)] public bool SkipPreviousTargets { get; set; }
        [ProtoMember(13)] public bool GroundTarget;
        [ProtoMember(20)] public bool FlatProjectile { get; set; }
        [ProtoMember(21)] public bool CheckReserved { get; set; }
        [ProtoMember(22)] public bool LaneLock { get; set; }

        /// <summary>
        /// Self omits Side. Range and TriLane add BackRange-FrontRange, so 0 and 3 give ",
        /// Range=0-3". RandomOffset, Area and Grid add WidthxHeight and CenterAt. Other modes add
        /// only Selection and the FlatProjectile flag.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("{").Append(Mode);
            if (Mode != TargetingType.Self)
            {
                sb.Append(", ").Append(Side);
            }
            switch (Mode)
            {
                case TargetingType.Range:
                case TargetingType.TriLane:
                    sb.Append(", Range=").Append(BackRange).Append("-").Append(FrontRange);
                    break;
                case TargetingType.RandomOffset:
                case TargetingType.Area:
                case TargetingType.Grid:
                    sb.Append(", Area=(").Append(Width).Append("x").Append(Height).Append("), CenterAt=").Append(CenterAt);
                    break;
            }
            sb.Append(", Selection=").Append(Selection);
            if (FlatProjectile)
            {
                sb.Append(", FlatProjectile");
            }
            return sb.Append("}").ToString();
        }
    }
}
