/*
 * Serializable set of three tile flags used as UnitRule.Tile; each reads as false when absent.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class TileRule
    {
        [ProtoMember(5)] public bool ReserveGrid { get; set; }
        [ProtoMember(6)] public bool BlockVikings { get; set; }
        [ProtoMember(7)] public bool BlockFlatProjectileTargeting { get; set; }
    }
}
