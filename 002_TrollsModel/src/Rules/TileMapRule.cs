/*
 * Serializable named tile map that lists its unit placements, each given as a UnitSetupRule.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class TileMapRule : INamedRule
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(4)] public List<UnitSetupRule> Units;
    }
}
