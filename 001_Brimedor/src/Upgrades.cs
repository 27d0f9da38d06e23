using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class Upgrades : Singleton<Upgrades> {

    public static readonly List<Upgrade> CurrentUpgrades = new List<Upgrade>();

    public static event Action<Upgrade> UpgradeStarted;
    public static event Action<Upgrade> UpgradeCompleted;
    public static event Action<Upgrade> UpgradeCollected;
    public static event Action<int> WorkerCountChanged;

    #region Properties

    /// <summary>
    /// A collection of all the upgrades that the player can upgrade to the next level.
    /// If this collection is empty, then there are no more upgrades available for the player.
    /// </summary>
    public IEnumerable<Upgrade> AvailableUpgrades {
        get {
            return CurrentUpgrades.Where(CanUpgrade);
        }
    }

    /// <summary>
    /// Returns true if there are any upgrades available for the player.
    /// </summary>
    public bool AnyAvailableUpgrades {
        get {
            return CurrentUpgrades.Any(CanUpgrade);
        }
    }

    /// <summary>
    /// Returns true if there are any upgrades that has been started.
    /// </summary>
    public bool AnyStartedUpgrades {
        get { return CurrentUpgrades.Any(up => up.Started); }
    }

    #endregion

    List<Upgrade> foundCompletedUpgrades = new List<Upgrade>();
    List<Upgrade> completedUpgrades = new List<Upgrade>();

    #region Methods

    /// <summary>
    /// Converts the given DbUpgrades to upgrades which are created using the UpgradeRules
    /// and then combined with the upgrade state (the level) from the DbUpgrades.
    /// Is called after a login or after getting a response from the server.
    /// </summary>
    /// <param name="response"></param>
    public static void UpdateFromDb(PlayerResponse response)
    {
        var upgrades = response.Upgrades;
        UpdateFromDb(upgrades, response.Event);
    }

    public static void UpdateFromDb(List<DbUpgrade> upgrades, DbEvent dbEvent = DbEvent.None)
    {
        if (upgrades != null && upgrades.Count > 0) {
            for (int i = 0; i < upgrades.Count; i++) {
                var serverUpgrade = upgrades[i];
                if (serverUpgrade == null) {
                    continue;
                }
                var existingUpgrade = CurrentUpgrades.FindFirstOrDefault((data) => data.Id == serverUpgrade._id);
                if (existingUpgrade != null) {
                    var previousLevel = existingUpgrade.Level;
                    var wasStarted = existingUpgrade.Started;
                    var wasCompletedBefore = existingUpgrade.Completed;

                    // Assigning the server record is what changes Level, Started and Completed.
                    // The snapshots above must be taken before this line.
                    existingUpgrade.DbUpgrade = serverUpgrade;

                    // Compare against the state captured before assigning DbUpgrade, so each
                    // transition raises its event once per sync. A level increase is treated as a
                    // collection.
                    if (existingUpgrade.Level > previousLevel) {
                        NotifyUpgradeCollected(existingUpgrade);
                    }

                    if (existingUpgrade.Started && !wasStarted)
                    {
                        NotifyUpgradeStarted(existingUpgrade);
                    }


                    if (existingUpgrade.Completed && !wasCompletedBefore)
                    {
                        NotifyUpgradeCompleted(existingUpgrade);
                    }
                }
                else {
                    // New upgrades are added without raising any events, so the first sync after
                    // login does not look like a series of starts and completions.
                    CurrentUpgrades.Add(new Upgrade(serverUpgrade));
                }
            }
        }

        // Every rule must end up with a player entry, even if the server never sent one. This way
        // lookups by name find an item at level 0 that shows as locked instead of missing.
        foreach (var rule in Rules.Upgrades.Values) {
            if (rule == null) {
                continue;
            }

            var ruleUpgradeId = rule.UpgradeId;
            var currentPlayerUpgrade = CurrentUpgrades.FindFirstOrDefault((data) => data.Id == ruleUpgradeId);

            //If the upgrade does not have any player data corresponding to it
            //create a new upgrade, it should be shown in the upgrade overview dialog.
            if (currentPlayerUpgrade == null) {
                // A blank DbUpgrade with only the id stands for a never-started upgrade at level
                // 0.
                CurrentUpgrades.Add(new Upgrade(new DbUpgrade() {
                    _id = ruleUpgradeId
                }));
            }
        }
    }

    /// <summary>
    /// Get a list of all the player's upgrades that has been started
    /// but are still not completed.
    /// </summary>
    public IEnumerable<Upgrade> InProgressUpgrades {
        get { return CurrentUpgrades.Where(IsInProgress); }
    }

    /// <summary>
    /// Get a list of all the player's upgrades that have been started
    /// and are completed.
    /// </summary>
    public IEnumerable<Upgrade> CompletedUpgrades {
        get { return CurrentUpgrades.Where(IsCompleted); }
    }

    /// <summary>
    /// Get a list of all the player's upgrades that are either in progress
    /// or completed.
    /// </summary>
    public IEnumerable<Upgrade> InProgressOrCompletedUpgrades
    {
        get { return CurrentUpgrades.Where(IsInProgressOrCompleted); }
    }

    /// <summary>
    /// Returns true if the Upgrade is in progress or completed
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static bool IsInProgressOrCompleted(Upgrade data)
    {
        return IsCompleted(data) || IsInProgress(data);
    }

    /// <summary>
    /// Checks if the given upgrade is currently in progress.
    /// </summary>
    /// <returns><c>true</c>, if in progress was ised, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    static bool IsInProgress(Upgrade data) {
        return data != null && data.Started;
    }

    /// <summary>
    /// Checks if the given upgrade is completed. 
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static bool IsCompleted(Upgrade data) {
        return data != null && data.Completed;
    }

    /// <summary>
    /// Checks an upgrade for completion.
    /// Will notify that the upgrade has been completed,
    /// if the upgrade was not completed already and the upgrade
    /// is completed. Do not usse this method for checking if the 
    /// upgrade is completed. Use the Completed flag on the 
    /// upgrade instead.
    /// </summary>
    /// <param name="data"></param>
    public void CheckForCompletion(Upgrade data) {
        if (IsCompleted(data) && !completedUpgrades.Contains(data)) {
            completedUpgrades.Add(data);
            NotifyUpgradeCompleted(data);
        }
    }

    public void FindCompleted(List<Upgrade> selected) {
        CurrentUpgrades.FindAll(selected, IsCompleted);
    }

    void FindInProgress(List<Upgrade> selected) {
        CurrentUpgrades.FindAll(selected, IsInProgress);
    }

    public bool AnyCompleted {
        get {
            return CurrentUpgrades.FindAny((data) => data != null && data.Completed);
        }
    }

    [UsedImplicitly]
    public IEnumerator Start() {
        // Provided upgrades need the rules to be loaded, so this waits for game progress first.
        yield return new WaitForGameProgressToLoad();
        ComputeProvidedUpgradesPerLevel();

        StartCoroutine(CheckForCompletedUpgradesLoop());
    }

    IEnumerator CheckForCompletedUpgradesLoop() {
        while (true) {
            // FindCompleted fills foundCompletedUpgrades with the completed items, which is the list
            // that the loop below scans.
            FindCompleted(foundCompletedUpgrades);

            for (int i = 0; i < foundCompletedUpgrades.Count; i++) {
                var upgrade = foundCompletedUpgrades[i];
                // completedUpgrades is never cleared in this class, so each upgrade instance
                // raises completion from this loop at most once.
                if (completedUpgrades.Exists((x) => x.Equals(upgrade))) {
                    continue;
                }

                // An upgrade whose end time has passed counts as complete locally, even before the
                // server flag is set.
                if (UpgradeSecondsLeft(upgrade) > 0) {
                    continue;
                }
                completedUpgrades.Add(upgrade);
                NotifyUpgradeCompleted(upgrade);

                // After each newly completed upgrade the loop waits 5 seconds before checking the
                // next one. A batch of completions is therefore spread out.
                yield return WaitForSeconds(5); //delay to allow the gauge bar to reach completion.
            }
            yield return WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Goes through all the upgrade rules and look at the level rules for each upgrade. 
    /// If a level rule requires another upgrade to be certain level then that upgrade 
    /// is given the needed upgrade.
    /// </summary>
    public static void ComputeProvidedUpgradesPerLevel() {
        if (Rules.Upgrades == null) {
            Log.Error("Upgrade", ErrorCode.Misc, "Cannot compute provided upgrades per level since Rules.Upgrades is null.");
            return;
        }

        if (Rules.Upgrades.Count == 0) {
            Log.Error("Upgrade", ErrorCode.MissingRule, "Cannot compute provided upgrades per level since Rules.Upgrades contains no upgrades.");
            return;
        }

        foreach (var upgradeRule in Rules.Upgrades.Values) {
            if (upgradeRule == null) {
                continue;
            }

            if(upgradeRule.Levels == null) {
                Log.Error("Upgrade", ErrorCode.MissingRule, upgradeRule.Name + " has null levels.");
                continue;
            }

            // levelIndex is 0-based, so level rule i describes upgrade level i+1.
            for (int levelIndex = 0; levelIndex < upgradeRule.Levels.Count; levelIndex++) {
                UpgradeLevelRule upgradeLevelRule = upgradeRule.Levels[levelIndex];
                if (String.IsNullOrEmpty(upgradeLevelRule.RequiresUpgrade)) {
                    continue;
                }
                var requiredUpgradeRule = Rules.Upgrades.TryGetValue(upgradeLevelRule.RequiresUpgrade);
                if (requiredUpgradeRule == null) {
                    continue;
                }
                if (requiredUpgradeRule.Levels == null) {
                    continue;
                }
                if (upgradeLevelRule.RequiresLevel < 1) {
                    continue;
                }
                if (requiredUpgradeRule.Levels.Count < (upgradeLevelRule.RequiresLevel)) {
                    continue;
                }
                // RequiresLevel is 1-based, so level N is stored at index N-1. The two checks
                // above keep this index within 0..Count-1.
                var requiredUpgradeLevelRule = requiredUpgradeRule.Levels[upgradeLevelRule.RequiresLevel - 1];
                if (requiredUpgradeLevelRule == null) {
                    continue;
                }

                if (requiredUpgradeLevelRule.ProvidesUpgrades == null) {
                    requiredUpgradeLevelRule.ProvidesUpgrades = new Dictionary<string, int>();
                }
                // This records that reaching RequiresLevel of the required upgrade unlocks this
                // upgrade's level levelIndex+1. A later level rule of the same upgrade that needs
                // the same required level overwrites the earlier entry, so the highest such level
                // wins.
                requiredUpgradeLevelRule.ProvidesUpgrades[upgradeRule.Name] = levelIndex + 1;

                if (upgradeRule.AutoLevel) {
                    if (requiredUpgradeLevelRule.ProvidesAutoUpgrades == null) {
                        requiredUpgradeLevelRule.ProvidesAutoUpgrades = new List<ProvidedUpgradeRule>();
                    }
                    // Unlike ProvidesUpgrades, this list is appended to and never cleared. Running
                    // this method twice on the same rules adds duplicate entries, which is why
                    // Start calls it only once.
                    requiredUpgradeLevelRule.ProvidesAutoUpgrades.Add(new ProvidedUpgradeRule {
                        Id = upgradeRule.Id,
                        Level = levelIndex + 1,
                        UpgradeId = upgradeRule.UpgradeId
                    });
                }

            }

        }
    }

    /// <summary>
    /// Gets the upgrade with the provided upgrade name
    /// </summary>
    /// <param name="upgradeName"></param>
    /// <returns></returns>
    public Upgrade Upgrade(string upgradeName) {
        var upgrade = CurrentUpgrades.TryGetValue(upgradeName);

        if (upgrade == null) {
            return null;
        }

        return upgrade;
    }

    /// <summary>
    /// Gets the upgrade level for a provided upgrade
    /// </summary>
    /// <param name="upgradeName"></param>
    /// <returns></returns>
    public int UpgradeLevel(string upgradeName) {
        Upgrade upgrade = null;
        foreach (var current in CurrentUpgrades) {
            if (current.UpgradeName == upgradeName) {
                upgrade = current;
                break;
            }
        }

        if (upgrade == null) {
            return 0;
        }

        return upgrade.Level;
    }

    public static UpgradeLevelRule FindNextUpgradeLevelRule(Upgrade upgrade) {
        if (upgrade == null) {
            return null;
        }
        return FindNextUpgradeLevelRule(upgrade.UpgradeName, upgrade.Level);
    }

    public static UpgradeLevelRule FindNextUpgradeLevelRule(string upgradeName, int level) {
        if (string.IsNullOrEmpty(upgradeName)) {
            return null;
        }

        UpgradeRule upgradeRule = Rules.Upgrades.TryGetValue(upgradeName);
        if (upgradeRule == null) {
            Log.Error("Rules", ErrorCode.MissingRule, "Could not find upgrade '" + upgradeName + "' in rules.");
            return null;
        }
        int nextLevel = level;
        List<UpgradeLevelRule> levels = upgradeRule.Levels;
        if (levels == null) {
            Log.Error("Rules", ErrorCode.MissingRule, "Could not find upgrade levels for '" + upgradeName + "' in rules.");
            return null;
        }

        // Upgrade levels are 1-based and the list is 0-based, so the rule at index "level" is the
        // next level. For example, level 2 with 5 level rules returns Levels[2], the rule for
        // level 3. A fully upgraded item (level equal to Count) gets null.
        return (levels.Count > (nextLevel)) ? levels[(nextLevel)] : null;
    }

    /// <summary>
    /// Checks if the given upgrade is able to be unlocked by the user.
    /// </summary>
    /// <param name="upgrade"></param>
    /// <returns></returns>
    public bool CanUnlock(Upgrade upgrade) {
        // Level 0 means not yet unlocked. Unlocking is the upgrade from 0 to 1.
        return upgrade != null && upgrade.Level == 0 && CanUpgrade(upgrade);
    }

    public bool CanUpgradeWithWorker(Upgrade upgrade)
    {
        bool canUpgrade = CanUpgrade(upgrade);
        if (canUpgrade)
        {
            int workers = AvailableWorkers(upgrade);
            canUpgrade &= workers > 0;
        }

        return canUpgrade;
    }

    /// <summary>
    /// Checks if the given upgrade is able to be upgraded by the user.
    /// </summary>
    /// <param name="upgrade"></param>
    /// <returns></returns>
    public bool CanUpgrade(Upgrade upgrade) {

        if (upgrade == null) {
            return false;
        }
        if (upgrade.Started) {
            return false;
        }

        UpgradeLevelRule nextUpgradeLevel = FindNextUpgradeLevelRule(upgrade);
        if (nextUpgradeLevel == null) {
            return false;
        }

        RequiredUpgrade required = RequiredUpgrade(upgrade);
        // When there is no requirement, or the required upgrade has no player entry, the upgrade
        // is allowed.
        if (required == null || required.Upgrade == null) {
            return true;
        }
        // The required upgrade must already be at least at the required level. For example,
        // needing level 3 while at level 2 blocks the upgrade.
        return required.Level <= required.Upgrade.Level;
    }

    /// <summary>
    /// Can this upgrade be purchased with hard-currency? Only true if it is not locked.
    /// </summary>
    public bool CanPurchase(Upgrade upgrade) {
        var nextLevel = FindNextUpgradeLevelRule(upgrade);
        return nextLevel != null;
    }

    /// <summary>
    /// Finds the upgrades that the user could potentially purchase using real money AKA as an in app purchase.
    /// </summary>
    /// <param name="upgradeNames"></param>
    /// <returns></returns>
    public IEnumerable<Upgrade> FindPurchasableUpgrades(IList<string> upgradeNames) {
        return CurrentUpgrades
            .Where((data) => upgradeNames.Contains(data.UpgradeName))
            .Where(CanPurchase);
    }

    /// <summary>
    /// Returns the upgrade (if any) that is required to upgrade to the next level.
    /// </summary>
    public RequiredUpgrade RequiredUpgrade(Upgrade upgrade) {
        if (upgrade == null) {
                Log.WarnNullRef("Upgrade", "upgrade", this);
            return null;
        }

        return RequiredUpgrade(upgrade.UpgradeName, upgrade.Level);
    }

    /// <summary>
    /// Returns the upgrade (if any) that is required to upgrade to the next level.
    /// </summary>
    public RequiredUpgrade RequiredUpgrade(string upgradeName, int level) {
        if (string.IsNullOrEmpty(upgradeName)) {
                Log.WarnNullRef("Upgrade", "upgradeName", this);
            return null;
        }

        UpgradeLevelRule nextLevelRule = FindNextUpgradeLevelRule(upgradeName, level);
        if (nextLevelRule == null) {
                Log.WarnNullRef("Upgrade", "levelRule", this);
            return null;
        }

        if (string.IsNullOrEmpty(nextLevelRule.RequiresUpgrade)) {
            return null;
        }

        Upgrade upgrade = Upgrade(nextLevelRule.RequiresUpgrade);
        return new RequiredUpgrade {
            Upgrade = upgrade,
            Level = nextLevelRule.RequiresLevel
        };
    }

    IEnumerable<UpgradeRule> InProgressUpgradesRules(UpgradeType upgradeType) {
        // TryGetValue can return null for an unknown name, and the Type access would then throw.
        return InProgressUpgrades
            .Select((data) => Rules.Upgrades.TryGetValue(data.UpgradeName))
            .Where((rule) => rule.Type == upgradeType);
    }

    IEnumerable<UpgradeRule> InProgressOrCompletedUpgradesRules(UpgradeType upgradeType) {
        return InProgressOrCompletedUpgrades
            .Select((data) => Rules.Upgrades.TryGetValue(data.UpgradeName))
            .Where((rule) => rule.Type == upgradeType);
    }

    public int AvailableWorkers(UpgradeType upgradeType) {
        // Buildings share the account's worker count. Every other type has exactly one slot.
        // Completed but uncollected upgrades still hold their worker.
        int workers = (upgradeType == UpgradeType.Building) ? LoginServer.Workers : 1;
        // This is clamped at 0, so if the workers drop below the busy count it shows zero instead
        // of a negative number. For example, 2 workers with 3 busy gives 0.
        return Mathf.Max(workers - UpgradesInProgressOrCompletedCount(upgradeType), 0);
    }

    int UpgradesInProgressCount(UpgradeType upgradeType) {
        return InProgressUpgradesRules(upgradeType).Count();
    }

    int UpgradesInProgressOrCompletedCount(UpgradeType upgradeType) {
        return InProgressOrCompletedUpgradesRules(upgradeType).Count();
    }

    public int MaxUpgradeLevel(UpgradeType upgradeType) {
        return PlayerEntityService.AllOfType(upgradeType).FindMax((rule) => Upgrade(rule.Name).Level);
    }

    public int UpgradeTypeLevelSum(UpgradeType upgradeType) {
        return PlayerEntityService.AllOfType(upgradeType).FindSum((rule) => Upgrade(rule.Name).Level);
    }

    public int UpgradeTypeMinLevelCount(UpgradeType upgradeType, int minLevel) {
        switch(upgradeType){
            case UpgradeType.Unit:
                return UnitService.Instance.SelectableUpgrades.Count((rule) => rule.Level >= minLevel);
            case UpgradeType.Spell:
                return SpellService.Instance.SelectableUpgrades.Count((rule) => rule.Level >= minLevel);
            case UpgradeType.Building:
                return BuildingService.Instance.SelectableUpgrades.Count((rule) => rule.Level >= minLevel);
            case UpgradeType.Ultimate:
                return UltimateService.Instance.SelectableUpgrades.Count((rule) => rule.Level >= minLevel);
            default:
                return 0;
        }

    }

    public UpgradeRule GetUpgradeRule(string upgradeName) {
        return Rules.Upgrades.TryGetValue(upgradeName);
    }

    UpgradeLevelRule GetUpgradeLevelRule(string upgradeName, int level) {
        return GetUpgradeLevelRule(GetUpgradeRule(upgradeName), level);
    }

    UpgradeLevelRule GetUpgradeLevelRule(UpgradeRule upgradeRule, int level) {
        // level is 1-based here and only values 1..Count are valid, so 0 or past the max gives
        // null.
        return (upgradeRule != null && level >= 1 && level <= upgradeRule.Levels.Count)
            ? upgradeRule.Levels[level - 1]
            : null;
    }

    public void CollectUpgrade(Upgrade upgrade, Action success = null) {
        if (upgrade == null) {
            Log.ErrorNullRef("Upgrade", "upgrade", this);
            return;
        }

        var request = new CollectUpgradeRequest()
        {
            UpgradeId = upgrade.Id,
            Gold = Currencies.Get(Currency.Gold),
            Gems = Currencies.Get(Currency.Gems)
        };

        LoginServer.Execute("Upgrades/Collect", request, (response) => {
            // The server marks a paid speedup with the UpgradeHurried event. This flag only feeds
            // analytics.
            OnUpgradeCollected(upgrade, (response.Event == DbEvent.UpgradeHurried), success);
        });
    }

    void OnUpgradeCollected(Upgrade upgrade, bool speedup, Action success = null) {
        if (upgrade == null) {
            return;
        }

        AnalyticsService.LogEvent("CollectUpgrade", "UpgradeName", upgrade.UpgradeName, "Level", upgrade.Level, "Type", (int)upgrade.Type, "Speedup", speedup);
        if (success != null) {
            success();
        }
        if (UpgradeCollected != null) {
            UpgradeCollected(upgrade);
        }
    }

    /// <summary>
    /// Starts an upgrade.
    /// </summary>
    /// <param name="upgrade"></param>
    public void StartUpgrade(Upgrade upgrade) {
        // Harvest runs before the start request is sent.
        Harvest.Instance.HarvestUpgrade(upgrade);
        StartUpgradeInternal(upgrade);
    }

    void StartUpgradeInternal(Upgrade upgrade) {
        var upgradeLevelRule = FindNextUpgradeLevelRule(upgrade);
        // The upgrade must have a next level rule, because there is no null check here.
        var upgradeTime = upgradeLevelRule.UpgradeTime;

        // Enum.Parse throws if the upgrade name is not a member of UpgradeId.
        var upgradeId = (UpgradeId)Enum.Parse (typeof(UpgradeId), upgrade.UpgradeName);
        var request = new StartUpgradeRequest() {
            UpgradeId = upgradeId,
            Seconds = upgradeTime
        };
        // The empty callback means starting raises no local event here. UpgradeStarted fires when
        // a later server sync shows the started state.
        LoginServer.Execute("Upgrades/Start", request, (response) => { });
    }

    /// <summary>
    /// Speeds up an upgrade by collecting it, if the
    /// player can afford the speedup cost.
    /// </summary>
    /// <param name="upgrade"></param>
    /// <param name="success"></param>
    public void SpeedupUpgrade(Upgrade upgrade, Action success = null) {
        var canAfford = CanAffordToSpeedUp(upgrade);
        if (!canAfford) {
            return;
        }
        // A speedup is done by collecting early. The server decides whether the collection counts
        // as a hurry.
        CollectUpgrade(upgrade, success);
    }

    /// <summary>
    /// Gets the cost of upgrade, measured in different
    /// currency objects (gold, gems, etc)
    /// </summary>
    /// <param name="upgrade"></param>
    /// <returns></returns>
    public CurrencyValue UpgradeCost(Upgrade upgrade) {
        if(upgrade == null) {
            return CurrencyValue.None;
        }
        // A running upgrade costs its speedup price, not the price of its next level.
        if (upgrade.Started) {
            return UpgradeSpeedupCost(upgrade);
        }
        var upgradeLevelRule = FindNextUpgradeLevelRule(upgrade);
        return UpgradeCost(upgradeLevelRule);
    }

    public CurrencyValue UpgradeSpeedupCost(Upgrade upgrade) {
        if (upgrade == null) {
                Log.ErrorNullRef("Upgrades", "upgrade");
            return CurrencyValue.None;
        }
        var upgradeLevelRule = UpgradeLevelRule(upgrade);
        // A free speedup is expressed as 0 gems instead of None, so the result still names gems as
        // the currency.
        if (upgradeLevelRule.FreeSpeedup) {
            return new CurrencyValue (Currency.Gems, 0);
        }
        // Partial seconds are rounded up, so 0.2s left is priced as 1 second.
        var secondsLeft = Mathf.CeilToInt(UpgradeSecondsLeft(upgrade));
        var cost = GemCost.SecondsToGems(secondsLeft);

        return new CurrencyValue(Currency.Gems, cost);
    }

    static CurrencyValue UpgradeCost(UpgradeLevelRule current) {
        if (current == null) {
            return CurrencyValue.None;
        }
        // Gems take precedence over gold when both are set. Only one currency is ever returned.
        if (current.GemCost > 0) {
            return new CurrencyValue(Currency.Gems, current.GemCost);
        }
        if (current.GoldCost > 0) {
            return new CurrencyValue(Currency.Gold, current.GoldCost);
        }
        return CurrencyValue.None;
    }

    public static UpgradeLevelRule UpgradeLevelRule(Upgrade upgrade) {
        if (upgrade == null) {
            Log.ErrorNullRef("Upgrade", "upgrade");
            return null;
        }
        return UpgradeLevelRule(upgrade.UpgradeName, upgrade.Level);
    }

    public static UpgradeLevelRule UpgradeLevelRule(string upgradeName, int level) {
        // There is no null check on the rule or on its Levels, so an unknown name throws here
        // instead of returning null.
        var upgradeRule = UpgradeRule(upgradeName);
        // Unlike FindNextUpgradeLevelRule, this clamps the index. At max level it returns the last
        // rule instead of null, and level 0 maps to the first rule. With 3 level rules, level 3 is
        // clamped to index 2.
        var levelIndex = Mathf.Clamp(level, 0, upgradeRule.Levels.Count - 1);
        return upgradeRule.Levels[levelIndex];
    }

    public static UpgradeRule UpgradeRule(Upgrade upgrade) {
        if (upgrade != null) {
            return UpgradeRule(upgrade.UpgradeName);
        }
            Log.ErrorNullRef("Upgrade", "upgrade");
        return null;
    }

    public static UpgradeRule UpgradeRule(string upgradeName) {
        if (string.IsNullOrEmpty(upgradeName)) {
                Log.ErrorNullRef("Upgrade", "upgradeName");
            return null;
        }
        return Rules.Upgrades.TryGetValue(upgradeName);
    }

    public float UpgradeSeconds(Upgrade upgrade) {
        // The full duration is read from the current level's rule, clamped by UpgradeLevelRule.
        return upgrade.Started ? UpgradeLevelRule(upgrade).UpgradeTime : 0;
    }

    public float UpgradeSecondsLeft(Upgrade upgrade) {
        // This is never negative. Overdue upgrades report 0 seconds left.
        return upgrade.Started ? Mathf.Max(0, (float)UpgradeTimeLeft(upgrade).TotalSeconds) : 0;
    }

    public TimeSpan UpgradeTimeLeft(Upgrade upgrade) {
        return upgrade.Started ? upgrade.NextLevelEndTime - Clock.UtcNow : TimeSpan.Zero;
    }

    public float GetUpgradeProgress(Upgrade upgrade) {
        if (upgrade == null) {
            return 0f;
        }
        if (upgrade.Started) {
            // Progress rises from 0 to 1 as the time left shrinks. For example, 30s left of 120s
            // gives 0.75. If the duration is zero, the division yields NaN or infinity before the
            // clamp.
            return 1f - Mathf.Clamp01(UpgradeSecondsLeft(upgrade) / UpgradeSeconds(upgrade));
        }
        return 0f;
    }

    public string FormatedProgressString(Upgrade upgrade) {
        if (!upgrade.Started) {
            return string.Empty;
        }

        var secondsLeft = Mathf.CeilToInt(UpgradeSecondsLeft(upgrade));
        return FormatedProgressString(secondsLeft);
    }

    /// <summary>
    /// Formats the given seconds into days, hours, minutes and seconds.
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string FormatedProgressString(int seconds) {
        // Only the two largest units are shown, and a zero second unit is dropped. For example,
        // 90061 gives "1d 1h", 7200 gives "2h", 125 gives "2m 5s" and 0 gives "0s".
        var days = seconds / 86400;
        var hours = (seconds / 3600) % 24;
        var minutes = (seconds / 60) % 60;
        var s = seconds % 60;
        if(days >= 1 && hours == 0) {
            return string.Format("{0}d", days);
        }
        if(days >= 1) {
            return string.Format("{0}d {1}h", days, hours);
        }
        if(hours >= 1 && minutes == 0) {
            return string.Format("{0}h", hours);
        }
        if(hours >= 1) {
            return string.Format("{0}h {1}m", hours, minutes);
        }
        if(minutes >= 1 && s == 0) {
            return string.Format("{0}m", minutes);

        }
        if(minutes >= 1) {
            return string.Format("{0}m {1}s", minutes, s);
        }
        return string.Format("{0}s", s);
    }

    /// <summary>
    /// Formats the given upgrades current level as a string.
    /// If the upgrade is locked and is building then the "Construction Site" 
    /// string is returned instead.
    /// </summary>
    /// <param name="upgrade"></param>
    /// <returns></returns>
    public string FormatedLevelString(Upgrade upgrade)
    {

        if (upgrade == null) {
            return "Locked";
        }

        var level = upgrade.Level;
        if (level == 0) {
            var upgradeRule = Rules.Upgrades.TryGetValue(upgrade.UpgradeName);
            // Only buildings at level 0 get the construction label. Unknown names and other types
            // read as locked.
            if (upgradeRule == null || upgradeRule.Type != UpgradeType.Building) {
                return "Locked";
            }
            return "Construction Site";
        }
        return string.Format("Level {0}", level);
    }

    /// <summary>
    /// Sorts the upgrades  based on type and then level. Types are ordered as
    /// listed in the UpgradeType enum (so building, spell, etc).
    /// </summary>
    /// <returns>int</returns>
    /// <param name="x">The first upgrade rule.</param>
    /// <param name="y">The second upgrade rule.</param>
    public static int SortUpgradeRule(UpgradeRule x, UpgradeRule y)
    {
        // Nulls sort after all non-null rules.
        if (x == null) {
            return 1;
        }

        if (y == null) {
            return -1;
        }

        // Rules are ordered first by the declaration order of UpgradeType.
        int typeComparison = x.Type.CompareTo(y.Type);
        if (typeComparison != 0) {
            return typeComparison;
        }

        if (typeComparison == 0) {
            ISortOrder xEntity = PlayerEntityService.SortableEntity(x);
            ISortOrder yEntity = PlayerEntityService.SortableEntity(y);

            // If neither rule has a sortable entity, they are ordered by the player's current
            // level, lower level first. Equal levels are ordered by name.
            if (xEntity == null && yEntity == null) {
                Upgrade xUpgrade = Singleton<Upgrades>.Instance.Upgrade(x.Name);
                Upgrade yUpgrade = Singleton<Upgrades>.Instance.Upgrade(y.Name);

                if (yUpgrade == null) {
                    return 1;
                }

                if (xUpgrade == null) {
                    return -1;
                }

                int levelComparison = xUpgrade.Level.CompareTo(yUpgrade.Level);

                if (levelComparison != 0) {
                    return levelComparison;
                }

                return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
            }

            // A rule with a sortable entity comes before one without.
            if (xEntity == null) {
                return 1;
            }

            if (yEntity == null) {
                return -1;
            }

            return PlayerEntityService.SortOrder(xEntity, yEntity);
        }

        // This is reached only when typeComparison is non-zero, which has already returned above.
        return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
    }

    static int SortUltimate(UpgradeRule x, UpgradeRule y)
    {
        return SortSpell(x, y);
    }

    static int SortUnit(UpgradeRule x, UpgradeRule y)
    {
        if (x == null) {
            return 1;
        }

        if (y == null) {
            return -1;
        }

        var a = UnitService.GetRule(x);
        var b = UnitService.GetRule(y);

        return PlayerEntityService.SortOrder(a, b);
    }

    static int SortSpell(UpgradeRule x, UpgradeRule y)
    {
        if (x == null) {
            return 1;
        }

        if (y == null) {
            return -1;
        }

        var a = SpellService.GetRule(x);
        var b = SpellService.GetRule(y);

        return PlayerEntityService.SortOrder(a, b);
    }

    public bool CanCollect(Upgrade upgrade)
    {
        return upgrade != null && upgrade.Completed;
    }

    public static bool IsUnlocked(INamedRule namedRule) {
        Upgrade upgrade = Singleton<Upgrades>.Instance.Upgrade(namedRule.Name);
        return IsUnlocked(upgrade);
    }

    public static bool IsUnlocked(Upgrade upgrade) {
        return upgrade != null && upgrade.Level > 0;
    }

    public bool IsUnlocked(UpgradeRule upgradeRule) {
        Upgrade upgrade = Upgrade(upgradeRule);
        return IsUnlocked(upgrade);
    }

    public Upgrade Upgrade(UpgradeRule upgradeRule) {
        if (upgradeRule == null) {
            return null;
        }
        return Upgrade(upgradeRule.Name);
    }

    public UpgradeRule RequiredUpgradeRule(Upgrade upgrade) {
        RequiredUpgrade required = RequiredUpgrade(upgrade);
        if (required == null) {
            return null;
        }
        // If the required upgrade has no player entry, this passes null and logs an error.
        return UpgradeRule(required.Upgrade);
    }

    public bool CanAffordToSpeedUp(Upgrade upgrade) {
        if (upgrade == null) {
            Log.ErrorNullRef("Upgrades", "upgrade", null);
            return false;
        }

        var upgradeLevelRule = UpgradeLevelRule(upgrade);
        if (upgradeLevelRule == null) {
            Log.WarnNullRef("Upgrades", "UpgradeLevelRule, so, you cant afford to speed up " + upgrade);
            return false;
        }

        var speedUpCost = UpgradeSpeedupCost(upgrade);
        // Affordability checks the current gem-based speedup price.
        return speedUpCost.CanAfford();
    }

    public int AvailableWorkers(Upgrade upgrade) {
        if (upgrade == null) {
                Log.ErrorNullRef("Upgrades", "upgrade");
            return 0;
        }
        var upgradeRule = UpgradeRule(upgrade);
        if (upgradeRule == null) {
            return 0;
        }
        return AvailableWorkers(upgradeRule.Type);
    }

    public bool IsCollectable(string upgradeName) {
        var upgrade = Upgrade(upgradeName);
        return upgrade != null && upgrade.Completed;
    }

    public static void NotifyUpgradeCompleted(Upgrade upgrade) {
        if (UpgradeCompleted != null) {
            UpgradeCompleted(upgrade);
        }
    }

    public static void NotifyUpgradeStarted(Upgrade upgrade) {
        if (upgrade == null) {
            return;
        }
        AnalyticsService.LogEvent("StartUpgrade", "UpgradeName", upgrade.UpgradeName, "Level", upgrade.Level, "Type", (int)upgrade.Type);

        if (UpgradeStarted != null) {
            UpgradeStarted(upgrade);
        }
    }

    public static void NotifyUpgradeCollected(Upgrade upgrade) {
        if (UpgradeCollected != null) {
            UpgradeCollected(upgrade);
        }
    }

    public static void UpdateWorkersFromDb(int workers) {
        // The worker count is stored on the account before listeners run, so handlers that read
        // AvailableWorkers see the new value.
        Singleton<LoginServer>.Instance.Account.Workers = workers;

        if (WorkerCountChanged != null) {
            WorkerCountChanged(workers);
        }
    }

    #endregion
}
