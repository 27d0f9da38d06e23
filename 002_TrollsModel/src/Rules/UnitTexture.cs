/*
 * Serializable texture variant of a unit, chosen by a Health value, with a Tag, offsets and
 * scales. The three static defaults are what UnitRule.PostProcess assigns when no textures are
 * given.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitTexture
    {
        [ProtoMember(1)] public float Health { get; set; }
        [ProtoMember(2)] public string Tag { get; set; }
        [ProtoMember(3)] public float XOffset { get; set; }
        [ProtoMember(4)] public float YOffset { get; set; }
        [ProtoMember(5)] public float XScale { get; set; }
        [ProtoMember(6)] public float YScale { get; set; }

        /// <summary>
        /// The defaults differ only in Health (0.666, 0.333, 0) and in one offset. They are shared
        /// instances with public setters, so changes to them reach every holder.
        /// </summary>
        public static readonly UnitTexture DefaultNormal = new UnitTexture {Health = 0.666f, Tag = "Head", XOffset = 0f, YOffset = 0f, XScale = 1f, YScale = 1f};
        public static readonly UnitTexture DefaultDamaged = new UnitTexture {Health = 0.333f, Tag = "Head", XOffset = 0.5f, YOffset = 0f, XScale = 1f, YScale = 1f};
        public static readonly UnitTexture DefaultDeath = new UnitTexture {Health = 0f, Tag = "Head", XOffset = 0f, YOffset = -0.5f, XScale = 1f, YScale = 1f};
    }
}
