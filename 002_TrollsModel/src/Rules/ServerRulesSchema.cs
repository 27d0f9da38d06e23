/*
 * Holds protobuf-serialized rule data for levels, templates, spells, projectiles, effects and
 * lanes, along with the post-load pass that fills in fields that are never serialized.
 * RuleDictionary keys each rule by name, copies the key into the rule's Name and runs any
 * IPostProcess hook. LevelRuleDictionary also rebuilds each level's PrevLevels from the other
 * levels' NextLevels, drops null entries and assigns localization keys. PostProcessUtil names the
 * levels nested inside a rule, gives them 1-based indexes and chains upgrade and stat values so
 * each level's OldValue comes from the level before it. With SkipConstructor=true, protobuf-net
 * skips constructors on load, so defaults set in constructors must be restored by this
 * post-processing.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace TrollsModel.Rules {
    [ProtoContract(SkipConstructor=true)]
    public class EnemyUnitLevelRule {

        /// <summary>
        /// ProtoMember numbers are the wire tags, so renumbering a member makes data serialized
        /// earlier read into the wrong field.
        /// </summary>
        [ProtoMember(1)]
        public int Cost;
        [ProtoMember(2)]
        public int MinLane { get; set; }
        [ProtoMember(3)]
        public int MaxLane { get; set; }
        [ProtoMember(4)]
        public int MojoReward { get; set; }

    }

    [ProtoContract(SkipConstructor=true)]
    public class EnemyWeightRule : IPowerLevelFilter {

        [ProtoMember(1)]
        public int PowerLevel { get; set; }
        [ProtoMember(2)]
        public int RandomWeight;
        [ProtoMember(3)]
        public Dictionary<string,int> EnemyWeights;

    }
    [ProtoContract(SkipConstructor=true)]
    public class FxRule : ITimedRule, ITypedRule {

        /// <summary>
        /// Not serialized; the getter always reports Fx, so code that holds an ITypedRule can tell
        /// this rule kind apart without a stored tag.
        /// </summary>
        public RuleType Type { get { return RuleType.Fx; } }

        [ProtoMember(1)]
        public string Visual;
        [ProtoMember(2)]
        public string Sound;
        [ProtoMember(4)]
        public bool Vibration;
        [ProtoMember(5)]
        public RelativeTargetingType CenterAt;
        [ProtoMember(6)]
        public float Delay { get; set; }
        [ProtoMember(7)]
        public string SoundTag;
        [ProtoMember(9)]
        public float VisualX;
        [ProtoMember(10)]
        public float VisualY;
        [ProtoMember(11)]
        public AttachmentPoint AttachmentPoint { get; set; }
        [ProtoMember(12)]
        public float CameraShake;

    }
    [ProtoContract(SkipConstructor=true)]
    public class GameRules :IRule {

        [ProtoMember(17)]
        public SettingsRule Settings;

        /// <summary>
        /// Does nothing here; it is virtual, so a subclass can add its own cross-rule fixups.
        /// </summary>
        public virtual void PostProcessRules() { 
        }
    }

    [ProtoContract(SkipConstructor=true)]
    public class LaneRule : INamedRule, IPostProcess {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public int MinRow;
        [ProtoMember(3)]
        public int MaxRow;
        [ProtoMember(4)]
        public int MinColumn;
        [ProtoMember(5)]
        public int MaxColumn;

        /// <summary>
        /// RowCount and ColumnCount are not ProtoMembers, so they stay 0 after loading until
        /// PostProcess runs.
        /// </summary>
        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }

        /// <summary>
        /// Row and column bounds are inclusive: MinRow 2 and MaxRow 5 give RowCount 4, and equal
        /// bounds give 1.
        /// </summary>
        public void PostProcess () {
            RowCount = MaxRow - MinRow + 1;
            ColumnCount = MaxColumn - MinColumn + 1;
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelBackgroundRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public string Sprite { get; set; }
        [ProtoMember(3)]
        public string Color;
        [ProtoMember(4)]
        public string Ground;

    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelCostEntryRule {

        [ProtoMember(1)]
        public int PowerLevel { get; set; }
        [ProtoMember(3)]
        public int SupplyCost { get; set; }

    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelCostRule : INamedRule {
        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(5)]
        public List<LevelCostEntryRule> Entries;
    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelRule : IAnalytics, ILocalizedName, INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public bool AlwaysUnlocked;


        [ProtoMember(4)]
        public int PowerLevel;
        [ProtoMember(5)]
        public List<string> Templates;
        [ProtoMember(6)]
        public List<string> NextLevels;
        /// <summary>
        /// Derived data that LevelRuleDictionary.PostProcessRules clears and rebuilds from the
        /// other levels' NextLevels, so any serialized content is replaced.
        /// </summary>
        [ProtoMember(7)]
        public List<string> PrevLevels { get; set; }
        [ProtoMember(8)]
        public LevelTemplateRule TemplateOverride;
        [ProtoMember(9)]
        public string GroupName;
        [ProtoMember(10)]
        public string SubGroupName;
        [ProtoMember(11)]
        public LevelContentType ContentType;



        [ProtoMember(12)]
        public string NameLocalizationKey { get; set; }
        [ProtoMember(15)]
        public LevelType Type { get; set; }
        [ProtoMember(16)]
        public int AnalyticsId { get; set; }
        [ProtoMember(17)]
        public bool Tutorial { get; set; }

        /// <summary>
        /// Deserialization skips this constructor because of SkipConstructor, so loaded levels can
        /// have a null PrevLevels until the dictionary's post-process creates the list.
        /// </summary>
        public LevelRule () {
            PrevLevels = new List<string>();
        }
    }

    public class LevelRuleDictionary : RuleDictionary<LevelRule>
    {

        public LevelRuleDictionary () { }

        /// <summary>
        /// Runs three passes in a fixed order: reset every PrevLevels list, link levels and drop
        /// null entries, then assign localization keys. The base naming logic is repeated here
        /// instead of being called.
        /// </summary>
        public override void PostProcessRules () {

            // Every list must be emptied before any linking starts, because a level's PrevLevels
            // is filled by whichever levels point to it, and some of them may come earlier in the
            // enumeration. Clearing also keeps a second run from adding duplicates.
            foreach (var pair in this)        
            {
                if (pair.Value == null) {
                    continue;
                }
                if (pair.Value.PrevLevels == null) {
                    pair.Value.PrevLevels = new List<string>();
                }
                pair.Value.PrevLevels.Clear();
            }
            // Null keys are collected and removed after the loop, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            var remove = new List<string>();
            foreach (var pair in this)  
            {
                if (pair.Value == null) {
                    remove.Add(pair.Key);
                    continue;
                }

                var levelRule = pair.Value;
                var key = pair.Key;
                // The dictionary key overrides any serialized Name, so the key is the only
                // identity that other levels' NextLevels can refer to.
                levelRule.Name = key;
                var postProcess = pair.Value as IPostProcess;
                if (postProcess != null) { 
                    postProcess.PostProcess();
                }

                // Back-links are built from forward links. If A.NextLevels is [B, C] and only B
                // exists, B.PrevLevels gains A and C is skipped.
                if (levelRule.NextLevels != null) {
                    for (var i = 0; i < levelRule.NextLevels.Count; ++i) {
                        var nextKey = levelRule.NextLevels[i];
                        LevelRule nextLevel;
                        if (TryGetValue(nextKey, out nextLevel)) {
                            nextLevel.PrevLevels.Add(key);
                        }
                    }
                }
            }
            foreach (var key in remove) {
                Remove(key);
            }


            // Runs after the null entries have been removed, so each level here is non-null. Any
            // serialized NameLocalizationKey is overwritten.
            foreach (var pair in this)
            {
                var level = pair.Value;
                switch (level.Type)
                {
                    case LevelType.Campaign:
                        // A campaign level in group "forest" gets the key "FOREST_LEVEL", so all
                        // levels in one group share a single key.
                        level.NameLocalizationKey = level.GroupName.ToUpper() + "_LEVEL";
                        break;
                    case LevelType.None:
                        level.NameLocalizationKey = "TUTORIAL_LEVEL";
                        break;
                    case LevelType.League:
                        level.NameLocalizationKey = "LEAGUE_LEVEL";
                        break;
                    default:
                        level.NameLocalizationKey =
                            LocalizationUtil.CreateNamedRuleString(level);
                        break;
                }
            }
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelStatRule :IIconName, ILocalizedName, INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public string NameLocalizationKey { get; set; }
        [ProtoMember(3)]
        public string IconName { get; set; }
        [ProtoMember(6)]
        public float OldValue { get; set; }
        [ProtoMember(7)]
        public float Value { get; set; }
        /// <summary>
        /// Computed from the two values and not serialized. OldValue is filled from the previous
        /// level's stat during PostProcessUtil.PostProcessUpgrades.
        /// </summary>
        public float Delta {
            get { return Value - OldValue; }
        }
        public bool ShowDelta {
            // True only when all three are positive. OldValue 10 and Value 12 give Delta 2, which
            // is shown. A first-level stat keeps OldValue 0, so it is hidden.
            get { return Value > 0 && Delta > 0 && OldValue > 0; }
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class LevelTemplateRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public List<EnemyWeightRule> SpecialEnemyWeights;
        [ProtoMember(3)]
        public string BonusTroll;
        [ProtoMember(4)]
        public List<string> PowerCurves;
        [ProtoMember(5)]
        public string TileMap;
        [ProtoMember(6)]
        public string Lane;
        [ProtoMember(7)]
        public TemplateLayer Layer;
        [ProtoMember(8)]
        public string Resource;
        [ProtoMember(9)]
        public List<string> Objectives;
        [ProtoMember(11)]
        public int Width;
        [ProtoMember(12)]
        public int Height;
        [ProtoMember(13)]
        public string Army;
        [ProtoMember(18)]
        public GameMode GameMode;
        [ProtoMember(19)]
        public string AmbienceSound;
        [ProtoMember(20)]
        public string[] MusicPlaylist;
        [ProtoMember(21)]
        public string Background;
        [ProtoMember(22)]
        public List<TileMapWeightRule> TileMapWeights;
        [ProtoMember(23)]
        public string Reward;
        [ProtoMember(24)]
        public string Cost;
    }
    [ProtoContract(SkipConstructor = true)]
    public class LevelUpgradeRule : IIconName, ILocalizedDesc, ILocalizedName, INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public int UnlockLevel { get; set; }
        [ProtoMember(7)]
        public string NameLocalizationKey { get; set; }
        [ProtoMember(8)]
        public string DescLocalizationKey { get; set; }
        [ProtoMember(11)]
        public string IconName { get; set; }
        [ProtoMember(12)]
        public List<UpgradeValue> Values { get; set; }
        [ProtoMember(13)]
        public string UpgradeDescLocalizationKey { get; set; }

        /// <summary>
        /// These caches are built on first read and never rebuilt, so later changes to Values do
        /// not show up in them.
        /// </summary>
        private object[] localizationValues;
        private object[] upgradeLocalizationValues;
        public object[] LocalizationValues {
            get {
                if (localizationValues == null) {
                    // Holds one entry per upgrade value, in the same order as Values, for use as
                    // format arguments.
                    localizationValues = new object[Values.Count];
                    for (var i = 0; i < Values.Count; ++i) {
                        var value = Values[i];
                        localizationValues[i] = value.Value;
                    }
                }
                return localizationValues; 
            }
        }
        public object[] UpgradeLocalizationValues {
            get { 
                if (upgradeLocalizationValues == null) {
                    // Interleaves each value with its delta, so two values give [v0, d0, v1, d1]
                    // and the array is twice the length of Values.
                    upgradeLocalizationValues = new object[Values.Count * 2];
                    var index = 0;
                    for (var i = 0; i < Values.Count; ++i) {
                        var value = Values[i];
                        upgradeLocalizationValues[index++] = value.Value;
                        upgradeLocalizationValues[index++] = value.Delta;
                    }
                }
                return upgradeLocalizationValues; 
            }
        }

        public override string ToString() {
            return ToStringUtil.ToString(this);
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class ObjectiveRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public ObjectiveType Type { get; set; }
        [ProtoMember(3)]
        public int Column { get; set; }

        public override string ToString() {
            return "{Name="+Name+", Type="+Type+", Column="+Column+"}";
        }
    }

    [ProtoContract(SkipConstructor=true)]
    public class OnAttackRule {

        [ProtoMember(1)]
        public List<string> RemovesBuffs { get; set; }
        [ProtoMember(2)]
        public List<ApplyEffectRule> Effects { get; set; }

    }
    /// <summary>
    /// Shared post-load logic for rules that contain per-level entries. It assigns names, 1-based
    /// indexes, localization keys, default icon names and previous-level values.
    /// </summary>
    static class PostProcessUtil {

        /// <summary>
        /// Pairs each stat and upgrade with the entry at the same index in the previous level. This
        /// relies on both levels listing them in the same order. A null previous level, as for the
        /// first level, leaves OldValue untouched.
        /// </summary>
        static void PostProcessUpgrades (INamedRule named, ILevelUpgradeRule previous, ILevelUpgradeRule current) {
            var stats = current.Stats;
            if (stats != null) {
                for (var i = 0; i < stats.Count; ++i) {
                    // Indexes previous.Stats by the current level's position, so a previous level
                    // needs at least as many stats as this one.
                    var previousStat = previous == null ? null : previous.Stats[i];
                    var stat = stats[i];
                    if (stat != null) {
                        if (previousStat != null) {
                            stat.OldValue = previousStat.Value;
                        }
                        // Renames the stat to its own name and may default IconName to it. The
                        // name key set inside this call is replaced on the next line with the
                        // stat-specific key.
                        PostProcessItem<LevelStatRule>(stat, stat.Name, i);
                        stat.NameLocalizationKey = LocalizationUtil.CreateStatRuleString(stat.Name);
                    }
                }
            }
            var values = current.Upgrades;
            if (values == null) {
                return;
            }
            for (var i = 0; i < values.Count; ++i) {
                var previousValue = previous == null ? null : previous.Upgrades[i];
                var value = values[i];
                if (value != null) {
                    var previousUpgrades = previousValue == null ? null : previousValue.Values;
                    var upgrades = value.Values;
                    // Upgrade values are matched by position, so both lists must be the same
                    // length. If level 1 has [5] and level 2 has [8], level 2's OldValue becomes
                    // 5.
                    if (upgrades != null && previousUpgrades != null) {
                        if (upgrades.Count != previousUpgrades.Count) {
                            throw new System.IndexOutOfRangeException("Value length mismatch in "+named.Name);
                        }
                        for (var j = 0; j < upgrades.Count; ++j) {
                            upgrades[j].OldValue = previousUpgrades[j].Value;
                        }
                    }

                    // Sets keys with an empty prefix first. The next three lines then replace them
                    // with keys qualified by the parent rule's name.
                    PostProcessItem<LevelUpgradeRule>(value, value.Name, i);
                    value.NameLocalizationKey = LocalizationUtil.CreateNamedRuleString(named.Name, value.Name);
                    value.DescLocalizationKey = LocalizationUtil.CreateDescRuleString(named.Name, value.Name);
                    value.UpgradeDescLocalizationKey = LocalizationUtil.CreateDescRuleString(named.Name, value.Name, "UPGRADE");
                }
            }
        }
        /// <summary>
        /// The first loop names and indexes every level. Only then does the second loop chain
        /// upgrades, so each previous level is fully set up when it is read. Every level takes the
        /// parent's name, so a rule "Fireball" with three levels gives three entries named
        /// "Fireball" with Index 1, 2 and 3.
        /// </summary>
        static void PostProcessLevels<TLevel>(INamedRule named, IContainsLevels<TLevel> contains, string namePrefix = "") {
            if (named == null) { return; }
            if (contains == null) { return; }
            var levels = contains.Levels;
            if (levels == null) { return; }
            for (var i = 0; i < levels.Count; ++i) {
                PostProcessItem(levels[i], named.Name, i, namePrefix);
            }
            ILevelUpgradeRule previousLevel = null;
            for (var i = 0; i < levels.Count; ++i) {
                // Levels that are not ILevelUpgradeRule are skipped and do not advance
                // previousLevel, so chaining links the nearest earlier upgradeable level.
                var level = levels[i] as ILevelUpgradeRule;
                if (level != null) {
                    PostProcessUpgrades(named, previousLevel, level);
                    previousLevel = level;
                }
            }
        }

        /// <summary>
        /// Applies the name-derived fields that each interface supports. Icon names are filled only
        /// when empty, so a serialized icon wins. An empty OfferIconName on "Fireball" becomes
        /// "OfferIcon_Fireball".
        /// </summary>
        static void PostProcessParent<T>(T item, string name, string namePrefix = "") {
            var namedRule = item as INamedRule;
            if (namedRule != null) {
                namedRule.Name = name;
            }
            var localized = item as ILocalizedName;
            if (localized != null) {
                localized.NameLocalizationKey = LocalizationUtil.CreateNamedRuleString(namePrefix, name);
            }
            var desc = item as ILocalizedDesc;
            if (desc != null) {
                desc.DescLocalizationKey = LocalizationUtil.CreateDescRuleString(namePrefix, name);
            }
            var iconName = item as IIconName;
            if (iconName != null && string.IsNullOrEmpty(iconName.IconName)) {
                iconName.IconName = name;
            }
            var offerIconName = item as IOfferIconName;
            if (offerIconName != null && string.IsNullOrEmpty(offerIconName.OfferIconName)) {
                offerIconName.OfferIconName = "OfferIcon_" + name;
            }
        }
        /// <summary>
        /// Naming runs before the item's own PostProcess, so the hook sees the assigned Name. Index
        /// is stored 1-based: position 0 becomes 1.
        /// </summary>
        static void PostProcessItem<T>(T item, string name, int index = 0, string namePrefix = "") {

            PostProcessParent(item, name, namePrefix);
            var indexed = item as IIndexedRule;
            if (indexed != null) {
                indexed.Index = index + 1;
            }
            var postProcess = item as IPostProcess;
            if (postProcess != null) {
                postProcess.PostProcess();
            }
        }

        /// <summary>
        /// The level argument is passed as the index, so every entry gets the same Index, level +
        /// 1, which is 1 by default.
        /// </summary>
        public static void PostProcessDictionaryName<T>(Dictionary<string, T> dictionary, int level = 0) where T : INamedRule {
            if (dictionary == null) {
                return;
            }
            foreach (var pair in dictionary)
            {
                PostProcessItem<T>(pair.Value, pair.Key, level);
            }
        }


        /// <summary>
        /// The parent is processed before its levels, so its own keys are set by the time the
        /// levels are named after it.
        /// </summary>
        public static void PostProcess<TLevelRule>(INamedRule rule, IContainsLevels<TLevelRule> containsLevels, string namePrefix = "") {
            PostProcess(rule, namePrefix);
            PostProcessLevels(rule, containsLevels, namePrefix);
        }
        /// <summary>
        /// Uses the rule's current Name, so that Name must already be set, for example by
        /// RuleDictionary copying in the key.
        /// </summary>
        public static void PostProcess(INamedRule rule, string namePrefix = "") {
            PostProcessParent(rule, rule.Name, namePrefix);
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class PowerCurveRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public List<int> Durations;
        [ProtoMember(3)]
        public List<int> Breaks;
        [ProtoMember(4)]
        public List<PowerLevelBudgetRule> PowerLevelBudgets;
        [ProtoMember(5)]
        public List<EnemyDistributionRule> SpecialEnemyCounts;
        [ProtoMember(6)]
        public List<EnemyWeightRule> NormalEnemyWeights;
        [ProtoMember(7)]
        public List<EnemyPowerLevelRule> EnemiesForPowerLevels;
        [ProtoMember(8)]
        public List<bool> Waves;

    }
    [ProtoContract(SkipConstructor=true)]
    public class PowerLevelBudgetRule : IPowerLevelFilter {

        [ProtoMember(1)]
        public int PowerLevel { get; set; }
        [ProtoMember(2)]
        public Dictionary<BudgetType,List<int>> Budgets;

    }

    [ProtoContract(SkipConstructor=true)]
    public class ProjectileRule : INamedRule, ITargetingRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public ProjectileType Type { get; set; }
        [ProtoMember(3)]
        public float Speed { get; set; }
        [ProtoMember(4)]
        public bool Return { get; set; }
        [ProtoMember(5)]
        public float Range { get; set; }
        [ProtoMember(6)]
        public List<ApplyEffectRule> Effects { get; set; }
        [ProtoMember(7)]
        public TargetingRule Targeting { get; set; }
        [ProtoMember(8)]
        public int Charges;
        [ProtoMember(9)]
        public int Bounces;
        [ProtoMember(10)]
        public TargetingRule Retargeting { get; set; }
        [ProtoMember(11)]
        public List<ApplyEffectRule> OnBounce { get; set; }

        /// <summary>
        /// Builds a tag from the Type name, with "_OnBounce" appended when bounce effects are
        /// present, and passes it to ToStringUtil with the rule itself.
        /// </summary>
        public override string ToString() {
            var s = new System.Text.StringBuilder();
            s.Append(Type);
            if (OnBounce != null){
                s.Append("_").Append("OnBounce");
            }
            return ToStringUtil.ToString(this, s.ToString());
        }

    }
    [ProtoContract(SkipConstructor=true)]
    public class ProvidedUpgradeRule {

        [ProtoMember(1)]
        public UpgradeId UpgradeId;
        [ProtoMember(2)]
        public int Id;
        [ProtoMember(3)]
        public int Level;
    }
    [ProtoContract(SkipConstructor=true)]
    public class ResourceRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public bool MojoDisabled;
        [ProtoMember(3)]
        public int MojoAtLevelStart;
        [ProtoMember(4)]
        public float MojoPerSecond;
    }
    public class RuleDictionary<TRule> : Dictionary<string,TRule>, IRule where TRule : INamedRule { 

        public RuleDictionary () {}

        /// <summary>
        /// Looks up the entry under the key "Default". When there is none, TryGetValue leaves
        /// result as default(TRule), which is null for class rules.
        /// </summary>
        public TRule Default { get { TRule result; TryGetValue("Default", out result); return result; } }
        /// <summary>
        /// The key always replaces the serialized Name before the rule's own PostProcess runs.
        /// Rules such as SpellRule depend on this because they derive their nested names from Name.
        /// </summary>
        public virtual void PostProcessRules () { 
            foreach (var pair in this) {
                var key = pair.Key;
                var value = pair.Value;
                value.Name = key;
                var postProcess = pair.Value as IPostProcess;
                if (postProcess != null) {
                    postProcess.PostProcess();
                }
            }
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class SceneRule : INamedRule, ISortOrder {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public int SortOrder { get; set; }

    }
    [ProtoContract(SkipConstructor=true)]
    public class ServerStageRule : INamedRule
    {

        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public string Reward { get; set; }

        [ProtoMember(3)]
        public string Cost { get; set; }

    }

    [ProtoContract(SkipConstructor=true)]
    public class SpawnVikingRule : INamedRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public float MinXOffset { get; set; }
        [ProtoMember(3)]
        public float MaxXOffset { get; set; }
        [ProtoMember(4)]
        public int MinYOffset { get; set; }
        [ProtoMember(5)]
        public int MaxYOffset { get; set; }

        public override string ToString() { return Name; }
    }
    [ProtoContract(SkipConstructor=true)]
    public class SpellLevelRule : IIndexedRule, ILevelUpgradeRule, ILocalizedName, INamedRule, IPlayerEntityRule, IPostProcess, ITargetingRule {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public int Index { get; set; }
        [ProtoMember(6)]
        public List<ApplyEffectRule> Effects;
        [ProtoMember(7)]
        public TargetingRule Targeting { get; set; }
        [ProtoMember(8)]
        public int InitialRechargeTime { get; set; }
        [ProtoMember(9)]
        public int RechargeTime { get; set; }
        [ProtoMember(10)]
        public int GemCost { get; set; }
        [ProtoMember(12)]
        public string NameLocalizationKey { get; set; }
        [ProtoMember(14)]
        public int Damage { get; set; }
        [ProtoMember(15)]
        public List<LevelStatRule> Stats { get; set; }
        [ProtoMember(16)]
        public List<LevelUpgradeRule> Upgrades { get; set; }

        /// <summary>
        /// Always 0; the setter discards any assignment, so the member meets its interface without
        /// storing a value.
        /// </summary>
        public int MojoCost { get { return 0; } set { } }

        /// <summary>
        /// Called from PostProcessUtil.PostProcessItem after its parent has set this level's Name.
        /// It redoes the name-based keys with an empty prefix.
        /// </summary>
        public void PostProcess () {
            PostProcessUtil.PostProcess(this);
        }

        public override string ToString() {
            return ToStringUtil.ToString(this);
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class SpellRule : IContainsLevels<SpellLevelRule>, IIconName, ILocalizedName, INamedRule, IOfferIconName, IPostProcess, ISelectable, ISortOrder {

        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public List<SpellLevelRule> Levels { get; set; }
        [ProtoMember(3)]
        public int SortOrder { get; set; }
        [ProtoMember(4)]
        public string Prefab;
        [ProtoMember(5)]
        public string NameLocalizationKey { get; set; }
        [ProtoMember(6)]
        public string IconName { get; set; }
        [ProtoMember(7)]
        public bool Selectable { get; set; }
        [ProtoMember(8)]
        public string OfferIconName { get; set; }


        /// <summary>
        /// Passes itself as both the named parent and the level container. Its levels are then
        /// named after this spell, indexed and chained so each stat and upgrade knows the previous
        /// level's value.
        /// </summary>
        public void PostProcess () {
            PostProcessUtil.PostProcess(this, this);
        }

        public override string ToString() {
            return ToStringUtil.ToString(this);
        }
    }
    [ProtoContract(SkipConstructor=true)]
    public class SupplyCostRule : IPowerLevelFilter {

        [ProtoMember(1)]
        public int PowerLevel { get; set; }
        [ProtoMember(2)]
        public int SupplyCost { get; set; }
    }
}
