/*
 * Service singleton that loads every rule set during Awake and exposes each one as a static
 * property. Each set has its own RuleLoader. LoadAllRules builds the loaders in a fixed order,
 * starting with armies, asset bundles and game rules, then sets IsLoaded and fires RulesChanged on
 * the instance so that listeners can refresh. The static accessors read straight through the
 * loaders, so they throw if used before LoadAllRules has run, except Settings, which returns null.
 * They return null for any set that failed to load. LoadRulesInEditor reloads everything and
 * notifies listeners again.
 */
using System;
using Brimedor;
using Brimedor.Storage;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using Brimedor.CSV;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.ShopRules;
using TrollsModel.Push;
using TrollsModel.TutorialRules;
using ProtoBuf;
using ProtoBuf.Meta;

// This class is a repository for all rule properties
// It will call all the loaders to load each set of rules
public class Rules : ServiceSingleton<Rules>
{
    /// <summary>
    /// Null until LoadAllRules runs; only the Settings accessor checks for this.
    /// </summary>
    private static RuleLoader<GameRules> gameRulesLoader = null;
    private static RuleLoader<RuleDictionary<UnitRule>> units;
    private static RuleLoader<RuleDictionary<ArmyRule>> armies;
    private static RuleLoader<RuleDictionary<AssetBundleRule>> assetBundles;
    private static RuleLoader<RuleDictionary<SpellRule>> spells;
    private static RuleLoader<RuleDictionary<BuffRule>> buffs;
    private static RuleLoader<RuleDictionary<BuildingRule>> buildings;
    private static RuleLoader<RuleDictionary<CampaignRule>> campaigns;
    private static RuleLoader<RuleDictionary<AchievementRule>> achievements;
    private static RuleLoader<RuleDictionary<LevelRule>> missions;
    private static RuleLoader<RuleDictionary<OfferRule>> offers;
    private static RuleLoader<RuleDictionary<UpgradeRule>> upgrades;
    private static RuleLoader<RuleDictionary<LaneRule>> lanes;
    private static RuleLoader<LevelRuleDictionary> levels;
    private static RuleLoader<RuleDictionary<LevelCostRule>> levelCosts;
    private static RuleLoader<RuleDictionary<LevelBackgroundRule>> levelBackgrounds;
    private static RuleLoader<RuleDictionary<LevelTemplateRule>> levelTemplates;
    private static RuleLoader<RuleDictionary<ResourceRule>> resources;
    private static RuleLoader<RuleDictionary<ObjectiveRule>> objectives;
    private static RuleLoader<RuleDictionary<PowerCurveRule>> powerCurves;
    private static RuleLoader<RuleDictionary<TileMapRule>> tileMaps;
    private static RuleLoader<RuleDictionary<TimedEventRule>> timedEvents;
    private static RuleLoader<RuleDictionary<TutorialRule>> tutorials;
    private static RuleLoader<RuleDictionary<VillageEntityRule>> villageEntities;
    private static RuleLoader<RuleDictionary<UIRule>> uis;
    private static RuleLoader<RuleDictionary<PushMessageRule>> pushMessages;
    private static GameRules root;

    /// <summary>
    /// Null when game rules have not been loaded yet or failed to import.
    /// </summary>
    public static SettingsRule Settings
    {
        get
        {
            if(gameRulesLoader == null)
                return null;
            GameRules gameRules = gameRulesLoader.Rules;
            return gameRules != null ? gameRules.Settings : null;
        }
    }

    public static RuleDictionary<AchievementRule> Achievements
    {
        get { return achievements.Rules; }
    }

    public static RuleDictionary<ArmyRule> Army
    {
        get { return armies.Rules; }
    }

    public static RuleDictionary<AssetBundleRule> AssetBundles
    {
        get { return assetBundles.Rules; }
        // This is the only set with a public setter. It stores the value through the loader's
        // Rules setter, which logs an error when given null.
        set { assetBundles.Rules = value; }
    }

    public static RuleDictionary<BuffRule> Buffs
    {
        get { return buffs.Rules; }
    }

    public static RuleDictionary<BuildingRule> Buildings
    {
        get { return buildings.Rules; }
    }

    public static RuleDictionary<CampaignRule> Campaigns
    {
        get { return campaigns.Rules; }
    }

    public static RuleDictionary<LaneRule> Lanes
    {
        get { return lanes.Rules; }
    }

    public static LevelRuleDictionary Levels
    {
        get { return levels.Rules; }
    }

    public static RuleDictionary<LevelCostRule> LevelCosts
    {
        get { return levelCosts.Rules; }
    }

    public static RuleDictionary<LevelTemplateRule> LevelTemplates
    {
        get { return levelTemplates.Rules; }
    }

    public static RuleDictionary<ObjectiveRule> Objectives
    {
        get { return objectives.Rules; }
    }

    public static RuleDictionary<OfferRule> Offers
    {
        get { return offers.Rules; }
    }

    public static RuleDictionary<PowerCurveRule> PowerCurves
    {
        get { return powerCurves.Rules; }
    }

    public static RuleDictionary<ResourceRule> Resources
    {
        get { return resources.Rules; }
    }

    public static RuleDictionary<SpellRule> Spells
    {
        get { return spells.Rules; }
    }

    public static RuleDictionary<TileMapRule> TileMaps
    {
        get { return tileMaps.Rules; }
    }

    public static RuleDictionary<TimedEventRule> TimedEvents
    {
        get { return timedEvents.Rules; }
    }

    public static RuleDictionary<TutorialRule> Tutorials
    {
        get { return tutorials.Rules; }
    }

    public static RuleDictionary<UnitRule> Units
    {
        get { return units.Rules; }
    }

    public static RuleDictionary<UpgradeRule> Upgrades
    {
        get { return upgrades.Rules; }
    }

    public static RuleDictionary<VillageEntityRule> VillageEntities
    {
        get { return villageEntities.Rules; }
    }

    public static RuleDictionary<LevelBackgroundRule> LevelBackgrounds
    {
        get { return levelBackgrounds.Rules; }
    }

    public static RuleDictionary<UIRule> UIs
    {
        get { return uis.Rules; }
    }

    public static RuleDictionary<PushMessageRule> PushMessages
    {
        get { return pushMessages.Rules; }
    }

    /// <summary>
    /// Same folder as RuleLoaderPaths.BinaryRuleFolderFilepath.
    /// </summary>
    private static string RuleDirectory
    {
        get { return Application.dataPath + "/Resources/Rules/"; }
    }

    /// <summary>
    /// An instance event, while the loaders are static, so listeners belong to whichever object
    /// Instance returns.
    /// </summary>
    private event Action RulesChanged;

    /// <summary>
    /// Removing the listener first means registering the same delegate twice still leaves one
    /// subscription. If rules are already loaded and invoke is true, the listener also runs at
    /// once, so a late subscriber still sees the current rules.
    /// </summary>
    public static void AddRulesChangedListener(Action listener, bool invoke = true)
    {
        Instance.RulesChanged -= listener;
        Instance.RulesChanged += listener;

        if(invoke && IsLoaded)
            listener();
    }

    /// <summary>
    /// Returns early when no instance exists, so deregistering does not request Instance.
    /// </summary>
    public static void DeregisterRulesChangedListener(Action listener)
    {
        if(!HasInstance())
            return;

        Instance.RulesChanged -= listener;
    }

    public override void Awake()
    {
        base.Awake();
        LoadAllRules();
    }

    /// <summary>
    /// Any exception from Initialize or Load is logged and swallowed. The loader is returned
    /// anyway, so its Rules may be null and the matching accessor then returns null.
    /// </summary>
    private static RuleLoader<TRule> LoadRules<TRule>(string resourceName) where TRule : class, IRule, new()
    {
        RuleLoader<TRule> rules = new RuleLoader<TRule>(resourceName);
        try
        {
            rules.Initialize();
            rules.Load();
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError("Caught exception when loading rules '" + resourceName + "': " + e);
            UnityEngine.Debug.LogError(e.Message + " " + e.StackTrace + " " + e.InnerException);
        }

        return rules;
    }

    /// <summary>
    /// Set after the first full load and never cleared in this class.
    /// </summary>
    private static bool loaded = false;
    public static bool IsLoaded
    {
        get { return loaded; }
    }

    public static void LoadAllRules()
    {
        // Each call replaces the earlier loader, so a reload swaps in fresh rule sets for all
        // accessors.
        armies = LoadRules<RuleDictionary<ArmyRule>>("ArmyRules");
        assetBundles = LoadRules<RuleDictionary<AssetBundleRule>>("AssetBundles");
        gameRulesLoader = LoadRules<GameRules>("GameRules");

        // Load rest of rules
        powerCurves = LoadRules<RuleDictionary<PowerCurveRule>>("PowerCurveRules");
        achievements = LoadRules<RuleDictionary<AchievementRule>>("AchievementRules");
        campaigns = LoadRules<RuleDictionary<CampaignRule>>("CampaignRules");
        offers = LoadRules<RuleDictionary<OfferRule>>("OfferRules");
        upgrades = LoadRules<RuleDictionary<UpgradeRule>>("UpgradeRules");
        buildings = LoadRules<RuleDictionary<BuildingRule>>("BuildingRules");
        units = LoadRules<RuleDictionary<UnitRule>>("UnitRules");
        levelCosts = LoadRules<RuleDictionary<LevelCostRule>>("LevelCostRules");
        levelTemplates = LoadRules<RuleDictionary<LevelTemplateRule>>("LevelTemplateRules");
        objectives = LoadRules<RuleDictionary<ObjectiveRule>>("ObjectiveRules");
        tileMaps = LoadRules<RuleDictionary<TileMapRule>>("TileMapRules");
        timedEvents = LoadRules<RuleDictionary<TimedEventRule>>("TimedEventRules");
        tutorials = LoadRules<RuleDictionary<TutorialRule>>("TutorialRules");
        spells = LoadRules<RuleDictionary<SpellRule>>("SpellRules");
        lanes = LoadRules<RuleDictionary<LaneRule>>("LaneRules");
        resources = LoadRules<RuleDictionary<ResourceRule>>("ResourceRules");
        levels = LoadRules<LevelRuleDictionary>("LevelRules");
        buffs = LoadRules<RuleDictionary<BuffRule>>("BuffRules");
        villageEntities = LoadRules<RuleDictionary<VillageEntityRule>>("VillageEntityRules");
        levelBackgrounds = LoadRules<RuleDictionary<LevelBackgroundRule>>("LevelBackgroundRules");
        uis = LoadRules<RuleDictionary<UIRule>>("UIRules");
        pushMessages = LoadRules<RuleDictionary<PushMessageRule>>("PushMessageRules");

        loaded = true;

        // LoadAllRules is static and can run without an instance, so listeners are notified only
        // when one exists.
        if(HasInstance())
            Instance.NotifyRulesChanged();
    }

    /// <summary>
    /// Invokes listeners in subscription order. An exception thrown by one listener stops the ones
    /// after it.
    /// </summary>
    private void NotifyRulesChanged()
    {
        if(RulesChanged != null)
            RulesChanged();
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method from any build where UNITY_EDITOR is
    /// not defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void LoadRulesInEditor()
    {
        LoadAllRules();
    }
}
