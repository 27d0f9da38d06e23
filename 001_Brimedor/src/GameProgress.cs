/*
 * Keeps the player's persistent progress in a database-stored GameProgressData. Start subscribes
 * to static Stage events, so victories, unit placements and sales, and spell casts update counters
 * in Data. OnLoaded fills in missing collections. Once Rules are loaded, it blanks army slots that
 * no longer name a valid unlocked upgrade and migrates Data.Version step by step up to 2. After a
 * failed load it also starts FirstTimeSetup to stamp the creation time. Most accessors are static
 * and reach the data through Singleton<GameProgress>.Instance, so apart from IsLoaded and the
 * win-count helpers they assume the singleton exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;

/// <summary>
/// Keeps the user's progress in the game [gold, spells, ...].
/// </summary>
public class GameProgress : DatabaseStoredSettings<GameProgress, GameProgressData>
{
    /// <summary>
    /// The grufty gold meter that counts everything.
    /// </summary>
    public Resource Gold = new Resource();

    /// <summary>
    /// Raised by DebugReset after the data has been replaced and marked dirty.
    /// </summary>
    public static event Action Reset;

    #region Static

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameProgress"/> is ready for use.
    /// </summary>
    public static bool IsLoaded
    {
        // HasInstance is tested first, so this returns false instead of touching a missing
        // instance.
        get { return Singleton<GameProgress>.HasInstance() && Singleton<GameProgress>.Instance.Loaded; }
    }

    #endregion Static

    #region Overrides of Singleton

    /// <summary>
    /// Called on first update frame, after object created.
    /// </summary>
    [UsedImplicitly]
    protected new void Start()
    {
        // base.Start runs first. The Stage events are reached through the type name, so they are
        // static and can be subscribed before any Stage exists.
        base.Start();
        Stage.LevelEndedEvent += OnLevelEndedEvent;
        Stage.UnitPlaced += OnUnitPlaced;
        Stage.SpellCast += OnSpellCast;
        Stage.UnitSold += OnUnitSold;
    }

    private void OnSpellCast(UpgradeRule rule)
    {
        // Read, increment, write: the one-argument TryGetValue extension supplies the current
        // count for the upgraded entity name, and the stored value grows by one per cast.
        var spellCast = Singleton<GameProgress>.Instance.Data.SpellCastCounts;
        spellCast[rule.UpgradedEntityName] = spellCast.TryGetValue(rule.UpgradedEntityName) + 1;
    }

    private void OnUnitPlaced(string entityName)
    {
        // UnitPlaceCounts is the static property over Data.UnitTypePlaceCounts, so placements and
        // sales update the same dictionary.
        var unitPlaceCounts = UnitPlaceCounts;
        unitPlaceCounts[entityName] = unitPlaceCounts.TryGetValue(entityName) + 1;
    }

    private void OnUnitSold(string entityName)
    {
        var unitPlaceCounts = UnitPlaceCounts;
        // A result below zero is not stored, so the count never goes negative. Example: a stored 2
        // becomes 1; a stored 0 gives -1, which is skipped.
        var numPlace = unitPlaceCounts.TryGetValue(entityName) - 1;
        //just in case the sell happens for a unit we didn't even record?
        if (numPlace >= 0)
        {
            unitPlaceCounts[entityName] = numPlace;
        }
    }

    private void OnLevelEndedEvent(LevelRule levelRule, LevelEndType levelEndType)
    {
        // Only victories count, and the win is tallied per LevelType of the level's rule, not per
        // level name.
        if (levelEndType == LevelEndType.Victory)
        {
            IncreaseWinCount(levelRule.Type);
        }
    }

    protected override void OnLoaded(bool success)
    {
        // These null checks guarantee that the four collections exist before CleanupArmies, the
        // migrations and later readers iterate them.
        if (Data.Armies == null)
        {
            Singleton<GameProgress>.Instance.Data.Armies = new List<ArmyData>();
        }
        if (Data.LevelsCompleted == null)
        {
            Singleton<GameProgress>.Instance.Data.LevelsCompleted = new List<string>();
        }
        if (Data.Stages == null)
        {
            Singleton<GameProgress>.Instance.Data.Stages = new Dictionary<string, StageData>();
        }
        if (Data.LevelsUnlocked == null)
        {
            Singleton<GameProgress>.Instance.Data.LevelsUnlocked = new List<string>();
        }

        // Cleanup runs even when success is false; FirstTimeSetup is then scheduled afterwards.
        CleanupAfterLoadingRules();

        if (!success)
        {
            StartCoroutine(FirstTimeSetup());
        }
    }

    private static void CleanupAfterLoadingRules()
    {
        // Both checks return quietly: rule lookups and unlock checks need Rules loaded, and the
        // helpers below go through the singleton instance.
        if (!Rules.IsLoaded)
        {
            return;
        }

        if (!Singleton<GameProgress>.HasInstance())
        {
            return;
        }

        CleanupArmies();
        UpgradeVersion();
    }

    private static void UpgradeVersion()
    {
        // The steps run in order and each one bumps Data.Version, so data at 0 passes through both
        // steps in one call, and data at 2 or above is left alone.
        if(Singleton<GameProgress>.Instance.Data.Version == 0)
        {
            UpgradeToVersion1();
            Singleton<GameProgress>.Instance.Data.Version = 1;
        }

        if (Singleton<GameProgress>.Instance.Data.Version == 1)
        {
            UpgradeToVersion2();
            Singleton<GameProgress>.Instance.Data.Version = 2;
        }
    }

    private static void UpgradeToVersion1()
    {
        // Maps old level names to new ones. Example: a completed "Forest_2_21" is replaced by
        // "Forest2_1".
        var upgradeLevelsDictionary = new Dictionary<string, string>()
                                          {
                                              { "Tutorial_1_1", "Tutorial1_1" },
                                              { "Forest_1_1", "Forest1_1" },
                                              { "Forest_1_2", "Forest1_2" },
                                              { "Forest_1_3", "Forest1_3" },
                                              { "Forest_1_4", "Forest1_4" },
                                              { "Forest_1_5", "Forest1_5" },
                                              { "Forest_1_6", "Forest1_6" },
                                              { "Forest_1_7", "Forest1_7" },
                                              { "Forest_1_8", "Forest1_8" },
                                              { "Forest_1_9", "Forest1_9" },
                                              { "Forest_1_10", "Forest1_10" },
                                              { "Forest_1_11", "Forest1_11" },
                                              { "Forest_1_12", "Forest1_12" },
                                              { "Forest_1_13", "Forest1_13" },
                                              { "Forest_1_14", "Forest1_14" },
                                              { "Forest_1_15", "Forest1_15" },
                                              { "Forest_1_16", "Forest1_16" },
                                              { "Forest_2_21", "Forest2_1" },
                                              { "Forest_2_22", "Forest2_2" },
                                              { "Forest_2_23", "Forest2_3" },
                                              { "Forest_2_24", "Forest2_4" },
                                              { "Forest_2_25", "Forest2_5" },
                                              { "Forest_2_26", "Forest2_6" },
                                              { "Forest_2_27", "Forest2_7" },
                                              { "Forest_2_28", "Forest2_8" },
                                              { "Forest_2_29", "Forest2_9" },
                                              { "Forest_2_30", "Forest2_10" },
                                              { "Forest_2_31", "Forest2_11" },
                                              { "Forest_2_32", "Forest2_12" },
                                              { "Forest_2_33", "Forest2_13" },
                                              { "Forest_2_34", "Forest2_14" },
                                              { "Forest_2_35", "Forest2_15" },
                                              { "Forest_2_36", "Forest2_16" },
                                              { "Forest_3_41", "Forest3_1" },
                                              { "Forest_3_42", "Forest3_2" },
                                              { "Forest_3_43", "Forest3_3" },
                                              { "Forest_3_44", "Forest3_4" },
                                              { "Forest_3_45", "Forest3_5" },
                                              { "Forest_3_46", "Forest3_6" },
                                              { "Forest_3_47", "Forest3_7" },
                                              { "Forest_3_48", "Forest3_8" },
                                              { "Forest_3_49", "Forest3_9" },
                                              { "Forest_3_50", "Forest3_10" },
                                              { "Forest_3_51", "Forest3_11" },
                                              { "Forest_3_52", "Forest3_12" },
                                              { "Forest_3_53", "Forest3_13" },
                                              { "Forest_3_54", "Forest3_14" },
                                              { "Forest_3_55", "Forest3_15" },
                                              { "Forest_3_56", "Forest3_16" },

                                          };

        // Completed entries with these names are dropped without a replacement.
        var removeLevelCompleted = new List<string>()
                                       {
                                           "Forest_1_17", "Forest_1_18", "Forest_1_19", "Forest_1_20",
                                           "Forest_2_37", "Forest_2_38", "Forest_2_39", "Forest_2_40",
                                           "Forest_3_57", "Forest_3_58", "Forest_3_59", "Forest_3_60"
                                       };

        var levelsCompleted = Singleton<GameProgress>.Instance.Data.LevelsCompleted;

        foreach (var item in upgradeLevelsDictionary)
        {
            var oldLevelName = item.Key;
            var newLevelName = item.Value;
            // Skips names that are not completed, and names whose new form is already in the list,
            // so no duplicate is added.
            if (!levelsCompleted.Contains(oldLevelName) || levelsCompleted.Contains(newLevelName))
            {
                continue;
            }

            // The list being changed is not the dictionary being enumerated, so adding and
            // removing inside this loop is allowed.
            levelsCompleted.Add(newLevelName);
            levelsCompleted.Remove(oldLevelName);
        }

        foreach (var item in removeLevelCompleted)
        {
            levelsCompleted.Remove(item);
        }
    }

    private static void UpgradeToVersion2()
    {
        foreach (var item in Singleton<GameProgress>.Instance.Data.LevelsCompleted)
        {
            // Every completed level gets a StageData with 1 attempt and 3 stars, overwriting any
            // entry under the same key; Stages is non-null because OnLoaded created it.
            Singleton<GameProgress>.Instance.Data.Stages[item] = new StageData { Attempts = 1, Stars = 3 };
        }
    }

    private static void CleanupArmies()
    {
        // Slots are cleared rather than removed: each unit, spell or ultimate name that fails
        // IsUpgradeRuleValidAndUnlocked becomes string.Empty, so list lengths and slot positions
        // stay the same. SetDirty runs once at the end, and only if some slot changed.
        bool dirty = false;
        for (var index = 0; index < Singleton<GameProgress>.Instance.Data.Armies.Count; index++)
        {
            var armyData = Singleton<GameProgress>.Instance.Data.Armies[index];
            // Null entries in Armies are skipped; the Units, Spells and Ultimates lists of a
            // non-null army are read without null checks.
            if (armyData == null)
            {
                continue;
            }

            //From the back of the loop to make sure no item is skipped.

            for (int i = armyData.Units.Count - 1; i >= 0; i--)
            {
                var unitRule = armyData.Units[i];

                if (IsUpgradeRuleValidAndUnlocked(unitRule, UpgradeType.Unit))
                {
                    continue;
                }

                armyData.Units[i] = string.Empty;
                dirty = true;
            }

            for (int i = armyData.Spells.Count - 1; i >= 0; i--)
            {
                var spellRule = armyData.Spells[i];
                
                if (IsUpgradeRuleValidAndUnlocked(spellRule, UpgradeType.Spell))
                {
                    continue;
                }

                armyData.Spells[i] = string.Empty;
                dirty = true;
            }

            for (int i = armyData.Ultimates.Count - 1; i >= 0; i--)
            {
                var spellRule = armyData.Ultimates[i];

                if (IsUpgradeRuleValidAndUnlocked(spellRule, UpgradeType.Ultimate))
                {
                    continue;
                }

                armyData.Ultimates[i] = string.Empty;
                dirty = true;
            }
        }

        if (dirty)
        {
            Singleton<GameProgress>.Instance.SetDirty();
        }
    }

    private static bool IsUpgradeRuleValidAndUnlocked(string entityName, UpgradeType type)
    {
        // Empty names count as valid, so slots that were already cleared are kept.
        if (string.IsNullOrEmpty(entityName))
        {
            return true;
        }

        // A name fails when Rules.Upgrades is null or lacks it, when its rule has another
        // UpgradeType, or when the entity is not a known rule or not unlocked. Example: a spell
        // name sitting in a Units list fails the type check and is blanked.
        var upgradeRule = Rules.Upgrades != null ? Rules.Upgrades.TryGetValue(entityName) : null;
        if (upgradeRule == null)
        {
            return false;
        }

        //The rule exists, check whether it has the expected type
        if (upgradeRule.Type != type)
        {
            return false;
        }

        var characterExists = PlayerEntityService.ExistAsRule(upgradeRule);
        var characterUnlocked = Singleton<Upgrades>.Instance.IsUnlocked(upgradeRule);
        return characterExists && characterUnlocked;
    }

    private IEnumerator FirstTimeSetup()
    {
        // Yields until Rules are loaded before stamping UtcCreatedTime, so the stamp can land well
        // after OnLoaded returns.
        while (!Rules.IsLoaded)
        {
            yield return null;
        }

        Singleton<GameProgress>.Instance.Data.UtcCreatedTime = DateTime.UtcNow;
    }

    #endregion Overrides of Singleton

    #region Convenience

    public static string CurrentStageName
    {
        get { return GetCurrentStageName(Singleton<GameProgress>.Instance.Data.LastCampaignPlayed); }
    }

    public static string GetCurrentStageName(string campaignName)
    {
        // Prefers the stage recorded by UpdateCurrentStage for this campaign; a missing or empty
        // entry falls back to the last completed level in the campaign's order.
        var currentStageName = Singleton<GameProgress>.Instance.Data.CurrentCampaignStage.TryGetValue(campaignName);
        if (string.IsNullOrEmpty(currentStageName))
        {
            currentStageName = GetLastPlayedStageName(campaignName);
        }

        return currentStageName;
    }

    public static string LastPlayedStageName
    {
        get { return GetLastPlayedStageName(Singleton<GameProgress>.Instance.Data.LastCampaignPlayed); }
    }

    public static string GetLastPlayedStageName(string campaignName)
    {
        var campaignRule = Rules.Campaigns.TryGetValue(campaignName);
        // FindLast returns the last completed name in LevelNames order, or null when none is
        // completed. The TryGetValue result is dereferenced directly, so the campaign must exist
        // in Rules.Campaigns.
        return campaignRule.LevelNames.FindLast(Levels.IsCompleted);
    }

    /// <summary>
    /// Clear all progress, including levels completed and units unlocked, and save the settings.
    /// </summary>
    public static void ClearProgress()
    {
        // Only completed, unlocked and stage collections are replaced and LastCampaignPlayed is
        // set to "Forest"; armies, counters, gold and other fields are kept.
        Singleton<GameProgress>.Instance.Data.LevelsCompleted = new List<string>();
        Singleton<GameProgress>.Instance.Data.LevelsUnlocked = new List<string>();
        Singleton<GameProgress>.Instance.Data.Stages = new Dictionary<string, StageData>();
        Singleton<GameProgress>.Instance.Data.LastCampaignPlayed = "Forest";
        Singleton<GameProgress>.Instance.SetDirty();
    }

    public List<ArmyData> Armies
    {
        // Instance property that reads the singleton's Data; AddArmy appends new armies through
        // it.
        get { return Singleton<GameProgress>.Instance.Data.Armies; }
    }

    public static int InviteRewardsAcceptedCount
    {
        get { return Singleton<GameProgress>.Instance.Data.InviteRewardsAcceptedCount; }
        set
        {
            // Equal values return early, so SetDirty runs only on a real change; the boolean
            // setters below follow the same rule.
            if (value == Singleton<GameProgress>.Instance.Data.InviteRewardsAcceptedCount)
            {
                return;
            }

            Singleton<GameProgress>.Instance.Data.InviteRewardsAcceptedCount = value;
            Singleton<GameProgress>.Instance.SetDirty();
        }
    }

    public static int GetWinCount(LevelType levelType)
    {
        if (!Singleton<GameProgress>.HasInstance() || Singleton<GameProgress>.Instance.Data == null)
        {
            return 0;
        }

        // Gives the stored victory count for this level type, or 0 when the singleton or its data
        // is missing.
        return Singleton<GameProgress>.Instance.Data.LevelTypeWinCounts.TryGetValue(levelType);
    }

    public static void IncreaseWinCount(LevelType levelType)
    {
        if (!Singleton<GameProgress>.HasInstance() || Singleton<GameProgress>.Instance.Data == null)
        {
            return;
        }

        var currentWinCount = Singleton<GameProgress>.Instance.Data.LevelTypeWinCounts.TryGetValue(levelType);
        // Example: a stored 3 becomes 4.
        Singleton<GameProgress>.Instance.Data.LevelTypeWinCounts[levelType] = currentWinCount + 1;
    }

    public static bool HasWonLevelType(LevelType levelType)
    {
        if (!Singleton<GameProgress>.HasInstance() || Singleton<GameProgress>.Instance.Data == null)
        {
            return false;
        }

        // Tests only whether the level type has a key, not how large its count is.
        return Singleton<GameProgress>.Instance.Data.LevelTypeWinCounts.ContainsKey(levelType);
    }

    public static Dictionary<string, int> UnitPlaceCounts
    {
        get { return Singleton<GameProgress>.Instance.Data.UnitTypePlaceCounts; }
    }

    public static Dictionary<string, int> SpellCastCounts
    {
        get { return Singleton<GameProgress>.Instance.Data.SpellCastCounts; }
    }

    public bool PremiumShopItemPurchased
    {
        get
        {
            return Singleton<GameProgress>.Instance.Data.PremiumShopItemPurchased;
        }
        set
        {
            if(Data.PremiumShopItemPurchased != value)
            {
                Singleton<GameProgress>.Instance.Data.PremiumShopItemPurchased = value;
                SetDirty();
            }
        }
    }

    public bool AskedForReview
    {
        get
        {
            return Singleton<GameProgress>.Instance.Data.AskedForReview;
        }
        set
        {
            if (Data.AskedForReview != value)
            {
                Singleton<GameProgress>.Instance.Data.AskedForReview = value;
                SetDirty();
            }
        }
    }

    public bool AskedForFacebookLike
    {
        get
        {
            return Singleton<GameProgress>.Instance.Data.AskedForFacebookLike;
        }
        set
        {
            if (Data.AskedForFacebookLike != value)
            {
                Singleton<GameProgress>.Instance.Data.AskedForFacebookLike = value;
                SetDirty();
            }
        }
    }
    
    public static bool CheckedForInvites
    {
        get
        {
            return Singleton<GameProgress>.Instance.Data.CheckedForInvites;
        }
        set
        {
            if (Singleton<GameProgress>.Instance.Data.CheckedForInvites == value)
            {
                return;
            }

            Singleton<GameProgress>.Instance.Data.CheckedForInvites = value;
            Singleton<GameProgress>.Instance.SetDirty();
        }
    }


    #endregion Convenience

    public void DebugReset()
    {
        // Order matters: ResetGame swaps in fresh data, SetDirty marks it for saving, and only
        // then do Reset listeners run, so they see the new values.
        ResetGame();
        SetDirty();

        if (Reset != null)
        {
            Reset();
        }
    }

    // reset all stuff.
    private void ResetGame()
    {
        // Zeroes both the value and the displayed value of Gold at once. Replacing Data drops
        // every collection, and FirstTimeSetup stamps the creation time again once Rules are
        // loaded.
        Gold.UpdateValueAndApparentImmediate(0);
        Data = new GameProgressData();
        StartCoroutine(FirstTimeSetup());
    }

    public void VikingKilled(UnitRule unitRule)
    {
        var unitName = unitRule.Name;
        // Uses an explicit default of 0, so the first kill of a unit type stores 1.
        int killedCount = Singleton<GameProgress>.Instance.Data.VikingKillCounts.TryGetValue(unitName, 0);
        Singleton<GameProgress>.Instance.Data.VikingKillCounts[unitName] = killedCount + 1;
    }

    public static int Experience
    {
        // The getter falls back to 0 when Data is null.
        get { return Singleton<GameProgress>.Instance.Data != null ? Singleton<GameProgress>.Instance.Data.Experience : 0; }
        set
        {
            Singleton<GameProgress>.Instance.Data.Experience = value;
        }
    }

    public ArmyData AddArmy(ArmyRule army)
    {
        // Builds a new army from every selectable troll, spell and ultimate, minus the names the
        // ArmyRule bans. Each list is sorted with its service's comparer, and ultimates reuse
        // SpellService.Sort. The army is then appended to Armies and the data is marked dirty.
        var armyData = new ArmyData {Name = army.Name};

        //Units
        var units = Brimedor.UnitService.SelectableTrolls.ToList();
        if (army.BannedUnits != null)
        {
            // A null ban list means nothing of that kind is banned.
            units.RemoveAll(u => army.BannedUnits.Contains(u.Name));
        }
        units.Sort(Brimedor.UnitService.Sort);

        //Spells
        var spells = Singleton<Brimedor.SpellService>.Instance.Selectable.ToList();
        if (army.BannedSpells != null)
        {
            spells.RemoveAll(s => army.BannedSpells.Contains(s.Name));
        }
        spells.Sort(Brimedor.SpellService.Sort);

        //Ultimates
        var ultimates = Singleton<Brimedor.UltimateService>.Instance.Selectable.ToList();
        if (army.BannedUltimates != null)
        {
            ultimates.RemoveAll(s => army.BannedUltimates.Contains(s.Name));
        }
        ultimates.Sort(Brimedor.SpellService.Sort);

        armyData.Initialize(army, units, spells, ultimates);
        Armies.Add(armyData);
        SetDirty();

        return armyData;
    }

    public void AddLocationViewed(LocationType location, string campaign = null)
    {
        // Each location is recorded once. For a campaign with a non-empty name, the name is also
        // added to CampaignsViewed, and each list marks dirty only when it actually grows.
        if (Data == null)
        {
            return;
        }

        if (!Data.LocationsViewed.Contains(location))
        {
            Singleton<GameProgress>.Instance.Data.LocationsViewed.Add(location);
            SetDirty();
        }

        //Since all campaigns share the same local map, we need to save both thing seperately.
        if (location == LocationType.Campaign &&
            !string.IsNullOrEmpty(campaign) &&
            !Data.CampaignsViewed.Contains(campaign))
        {
            Singleton<GameProgress>.Instance.Data.CampaignsViewed.Add(campaign);
            SetDirty();
        }
    }

    public bool IsLocationViewed(LocationType location, string campaign = null)
    {
        //Since all campaigns share the same local map, we need to save both thing seperately.
        if (location == LocationType.Campaign)
        {
            // The Forest campaign is answered from LocationsViewed alone. Other campaign names are
            // looked up in CampaignsViewed.
            if (!string.IsNullOrEmpty(campaign) && campaign == "Forest")
            {
                return Singleton<GameProgress>.Instance.Data.LocationsViewed.Contains(location);
            }

            return Singleton<GameProgress>.Instance.Data.CampaignsViewed.Contains(campaign);
        }

        return Singleton<GameProgress>.Instance.Data.LocationsViewed.Contains(location);
    }

    public static void UpdateCurrentStage(LevelRule level)
    {
        // Only campaign levels whose campaign can be resolved are recorded.
        if (level == null)
        {
            return;
        }

        if (level.Type != LevelType.Campaign)
        {
            return;
        }

        var campaign = Levels.GetCampaign(level);
        if (campaign == null)
        {
            return;
        }

        // The entry keyed by campaign name is added or overwritten with the level name, which
        // GetCurrentStageName later prefers.
        Singleton<GameProgress>.Instance.Data.CurrentCampaignStage.AddOrUpdate(campaign.Name, level.Name);
        Singleton<GameProgress>.Instance.SetDirty();
    }

    public static void UpdatePushAskCount(PushType type)
    {
        var typeCount = PushAskCount(type);
        // The pre-increment means the new count is stored. Example: 2 recorded asks become 3.
        Singleton<GameProgress>.Instance.Data.AskedForPushCount.AddOrUpdate(type, ++typeCount);
    }

    public static int PushAskCount(PushType type)
    {
        return Singleton<GameProgress>.Instance.Data.AskedForPushCount.TryGetValue(type);
    }
}
