/*
 * Serializable cost and requirements of one upgrade level: gold and gem cost, upgrade time, and a
 * required upgrade name and level. The upgrades it provides are given either as a string-keyed int
 * map or as ProvidedUpgradeRule entries. It has no ToString override.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UpgradeLevelRule : IIndexedRule, INamedRule
    {
        [ProtoMember(1)] public int GoldCost;
        [ProtoMember(2)] public int GemCost;
        [ProtoMember(3)] public int UpgradeTime;
        [ProtoMember(4)] public bool FreeSpeedup;
        [ProtoMember(5)] public string RequiresUpgrade;
        [ProtoMember(6)] public int RequiresLevel;
        [ProtoMember(7)] public Dictionary<string, int> ProvidesUpgrades;
        [ProtoMember(8)] public string Name { get; set; }
        [ProtoMember(9)] public int Index { get; set; }
        [ProtoMember(11)] public List<ProvidedUpgradeRule> ProvidesAutoUpgrades;
    }
}
