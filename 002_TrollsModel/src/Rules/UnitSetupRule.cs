/*
 * Serializable unit placement entry, as listed in TileMapRule.Units. It names the unit by string
 * with a Level and Count, and holds X0/Y0 and X1/Y1 coordinates exposed through
 * IGridAreaSetupRule. It also carries options for grid alignment, health percent, random count and
 * viking level.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitSetupRule : IGridAreaSetupRule
    {
        [ProtoMember(1)] public string Unit { get; set; }
        [ProtoMember(2)] public int Level { get; set; }
        [ProtoMember(3)] public int Count { get; set; }
        [ProtoMember(4)] public int X0 { get; set; }
        [ProtoMember(5)] public int Y0 { get; set; }
        [ProtoMember(6)] public int X1 { get; set; }
        [ProtoMember(7)] public int Y1 { get; set; }
        [ProtoMember(8)] public bool AlignToGrid { get; set; }
        [ProtoMember(9)] public float HealthPercent;
        [ProtoMember(10)] public int RandomCount;
        [ProtoMember(11)] public bool UseVikingLevel;
    }
}
