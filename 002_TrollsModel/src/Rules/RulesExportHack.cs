/*
 * Bundles every rule table into one protobuf-net message. There is one field per rule category,
 * and each is a RuleDictionary of that rule type, except Levels, which uses LevelRuleDictionary,
 * and GameRules, which is a single object. The number in each ProtoMember is the wire tag that
 * identifies the field, so a field can be renamed safely, but changing its number breaks reading
 * data written earlier.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
  /// <summary>
  /// SkipConstructor makes protobuf-net create instances without running a constructor, so any
  /// field absent from the data stays null.
  /// </summary>
  [ProtoContract(SkipConstructor = true)]
  public class RulesExportHack
  {
    [ProtoMember(1)] public RuleDictionary<AchievementRule> Achievements;
    [ProtoMember(2)] public RuleDictionary<BuffRule> Buffs;
    [ProtoMember(3)] public RuleDictionary<CampaignRule> Campaigns;
    [ProtoMember(4)] public RuleDictionary<BuildingRule> Buildings;
    [ProtoMember(5)] public RuleDictionary<LaneRule> Lanes;
    [ProtoMember(6)] public LevelRuleDictionary Levels;
    [ProtoMember(7)] public RuleDictionary<LevelTemplateRule> LevelTemplates;
    [ProtoMember(8)] public RuleDictionary<ObjectiveRule> Objectives;
    [ProtoMember(9)] public RuleDictionary<PowerCurveRule> PowerCurves;
    [ProtoMember(10)] public RuleDictionary<ResourceRule> Resources;
    [ProtoMember(11)] public RuleDictionary<SpellRule> Spells;
    [ProtoMember(12)] public RuleDictionary<TileMapRule> TileMaps;
    [ProtoMember(13)] public RuleDictionary<UnitRule> Units;
    [ProtoMember(14)] public RuleDictionary<UpgradeRule> Upgrades;
    [ProtoMember(15)] public RuleDictionary<ArmyRule> Armies;
    [ProtoMember(16)] public RuleDictionary<VillageEntityRule> VillageEntities;
    [ProtoMember(17)] public RuleDictionary<TutorialRules.TutorialRule> Tutorials;
    [ProtoMember(18)] public GameRules GameRules;
    [ProtoMember(19)] public RuleDictionary<ShopRules.OfferRule> Offers;
    [ProtoMember(20)] public RuleDictionary<TimedEventRule> TimedEvents;
    /// <summary>
    /// No field uses tag 21; tags jump from 20 to 22.
    /// </summary>
    [ProtoMember(22)] public RuleDictionary<LevelBackgroundRule> LevelBackgrounds;
    [ProtoMember(23)] public RuleDictionary<UIRule> UIs;
    [ProtoMember(24)] public RuleDictionary<Push.PushMessageRule> pushMessages;
  }
}
