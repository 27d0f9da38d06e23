/*
 * Serializable weighting entry that IPowerLevelFilter selects by PowerLevel, carrying a
 * RandomWeight and a string-keyed dictionary of integer weights.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class TileMapWeightRule : IPowerLevelFilter
    {
        [ProtoMember(1)] public int PowerLevel { get; set; }
        [ProtoMember(2)] public int RandomWeight;
        [ProtoMember(3)] public Dictionary<string, int> TileMapWeightRules;
    }
}
