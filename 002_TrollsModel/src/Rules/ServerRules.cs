/*
 * Groups the rule tables and settings that a server-side reader needs into a separate protobuf-net
 * message. It shares several table types with RulesExportHack but numbers them differently. For
 * example, Campaigns is tag 2 here and tag 3 there, so the two messages are not interchangeable on
 * the wire.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
  [ProtoContract(SkipConstructor = true)]
  public class ServerRules
  {
    [ProtoMember(1)] public RuleDictionary<AchievementRule> Achievements;
    [ProtoMember(2)] public RuleDictionary<CampaignRule> Campaigns;
    [ProtoMember(3)] public RuleDictionary<BuildingRule> Buildings;
    [ProtoMember(4)] public LevelRuleDictionary Levels;
    [ProtoMember(5)] public RuleDictionary<LevelTemplateRule> LevelTemplates;
    [ProtoMember(6)] public RuleDictionary<ResourceRule> Resources;
    [ProtoMember(7)] public RuleDictionary<UpgradeRule> Upgrades;
    [ProtoMember(8)] public SettingsRule Settings;
    [ProtoMember(10)] public RuleDictionary<TimedEventRule> TimedEvents;
    [ProtoMember(11)] public List<int> FreeLevel1Speedup;
    [ProtoMember(12)] public RuleDictionary<LevelCostRule> LevelCosts;
    [ProtoMember(13)] public RuleDictionary<ServerStageRule> ServerStages;
    [ProtoMember(15)] public RuleDictionary<AssetBundleRule> AssetBundles;
  }
}
