/*
 * Keeps the player's achievement state: one entry per achievement rule, joined with the server's
 * record and given a computed current level and progress. Server data arrives through
 * UpdateFromServer, which attaches records. It then recomputes each entry through
 * UpdateAchievement, which asks FindCurrentLevelProgress to walk the three level rules and query
 * the game-state source that matches the rule's type. All state lives in the static
 * CurrentAchievements list, which Start fills; calls made before that see an empty list. Collect
 * asks the login server to collect a level and recomputes the entry when the reply arrives. The
 * Updated and Collected events tell listeners what changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Achievements : Singleton<Achievements>
{
    /// <summary>
    /// Raised at the end of UpdateFromServer and UpdateProgress, after every entry has been
    /// recomputed; CollectCallback does not raise it.
    /// </summary>
    public static event Action Updated;
    /// <summary>
    /// Raised once for each entry whose collected level rose during a non-login server update, with
    /// the level rule at the new collected level.
    /// </summary>
    public static event Action<AchievementLevelRule> Collected;
    /// <summary>
    /// Holds one entry per rule; its order is reset by SortAchievementStatus after each server
    /// update.
    /// </summary>
    public static List<Achievement> CurrentAchievements = new List<Achievement>();

    /// <summary>
    /// Clearing first keeps a repeated Start from duplicating entries. New entries have no record,
    /// so CollectedLevel, CurrentLevel and Progress all read 0 until an update runs.
    /// </summary>
    [UsedImplicitly]
    private void Start()
    {
        CurrentAchievements.Clear();
        foreach (var rule in Rules.Achievements.Values)
            CurrentAchievements.Add(new Achievement(rule));
    }

    /// <summary>
    /// With login true, the loop only attaches records; every entry is then recomputed once after
    /// the loop, with no Collected events or sound. Otherwise each matched entry is recomputed and
    /// its collected level is compared before and after. For example, collected 1 locally and 2 on
    /// the server raises Collected and plays the sound.
    /// </summary>
    public static void UpdateFromServer(List<DbAchievement> serverAchievements, bool login = false)
    {
        bool collectedNewLevel = false;
        foreach (var serverAchievement in serverAchievements)
        {
            // Null records and records whose id matches no rule are skipped; no entry is ever
            // added here.
            if (serverAchievement == null)
                continue;
            var achievement = CurrentAchievements.FirstOrDefault(status => status.AchievementRule.DbId == serverAchievement._id);
            if (achievement == null)
                continue;
            // Read before the record is replaced, since CollectedLevel comes from DbAchievement.
            var collectedLevel = achievement.CollectedLevel;
            achievement.DbAchievement = serverAchievement;
            if (login)
                continue;
            UpdateAchievement(achievement);
            // Only a rise counts; an equal or lower collected level triggers nothing.
            if (achievement.CollectedLevel <= collectedLevel)
                continue;
            collectedNewLevel = true;
            ReportAchievementToThirdParty(achievement.Name, achievement.CurrentLevel);
            if (Collected != null)
                Collected(achievement.CurrentLevelRule);
        }
        if (login)
        {
            // In login mode this also recomputes entries that received no server record.
            foreach (var achievement in CurrentAchievements)
                UpdateAchievement(achievement);
        }
        CurrentAchievements.Sort(SortAchievementStatus);
        if (collectedNewLevel)
            Brimedor.Sound.Instance.PlayAchievementCollect();
        if (Updated != null)
            Updated();
    }

    /// <summary>
    /// Recomputes from current game state without re-sorting; useful after local progress changes.
    /// </summary>
    public static void UpdateProgress()
    {
        foreach (Achievement achievement in CurrentAchievements)
            UpdateAchievement(achievement);

        if (Updated != null)
            Updated();
    }

    public static bool AnyAchievementsCollectable
    {
        // True when some entry has a reached level above its collected level.
        get { return CurrentAchievements.Any(achievement => achievement.Collectable);  }
    }

    public static int TotalAchievementLevelCount
    {
        // Counts rules, not list entries, and assumes three levels each, matching the check in
        // UpdateAchievement.
        get { return Rules.Achievements.Count * 3; }
    }

    public static int CollectedAchievementLevelCount
    {
        // Sums collected levels; null entries count as zero.
        get { return CurrentAchievements.Sum(achievement => achievement == null ? 0 : achievement.CollectedLevel); }
    }

    public static Achievement Get(string achievementName)
    {
        // Returns the first entry with that name, or null.
        return CurrentAchievements.FirstOrDefault(status => status.Name == achievementName);
    }

    /// <summary>
    /// Levels are numbered from 1, and only the next level in sequence qualifies. With collected
    /// level 1, only achievementLevel 2 can return true, and then only while the entry is
    /// Collectable.
    /// </summary>
    public static bool IsCollectable(string achievementName, int achievementLevel)
    {
        var achievement = Get(achievementName);
        if (achievement == null)
        {
            Log.Error("Achievements", ErrorCode.AchievementNotFound, String.Format("Achievement '{0}' not found.", achievementName));
            return false;
        }
        return achievement.Collectable && achievement.CollectedLevel == achievementLevel - 1;
    }

    /// <summary>
    /// An achievementLevel of 0 or below returns true for any achievement that is found.
    /// </summary>
    public static bool IsCollected(string achievementName, int achievementLevel)
    {
        var achievement = Get(achievementName);
        if (achievement == null)
        {
            Log.Error("Achievements", ErrorCode.AchievementNotFound, String.Format("Achievement '{0}' not found.", achievementName));
            return false;
        }
        return achievement.CollectedLevel >= achievementLevel;
    }

    /// <summary>
    /// Progress is computed before the name and level-count checks; if either check fails,
    /// CurrentLevel and Progress keep their old values.
    /// </summary>
    private static void UpdateAchievement(Achievement achievement)
    {
        AchievementRule achievementRule = achievement.AchievementRule;
        int currentLevelIndex;
        float progress;
        FindCurrentLevelProgress(achievementRule, out currentLevelIndex, out progress);

        var name = achievementRule.Name;
        if (String.IsNullOrEmpty(name))
        {
            Log.ErrorNullRef("Achievements", achievementRule + ".Name");
            return;
        }
        if (achievementRule.Levels == null || achievementRule.Levels.Count != 3)
        {
            Log.Error("Achievements", ErrorCode.MissingAchievementLevels, "Achievements." + name + ".Levels.Count must be 3.");
            return;
        }

        // The index found equals the number of fully completed levels. If the player has completed
        // more levels than they have collected, only the next uncollected level is shown, at full
        // progress. Example: collected 0, levels one and two complete, level three at 40%: the
        // index is 2 and progress 0.4; since 0 < 2, CurrentLevel becomes 1 and Progress 1, so the
        // entry is Collectable.
        int collectedLevel = achievement.CollectedLevel;
        if (collectedLevel < currentLevelIndex) // Set full progress and a higher level if previous levels are collected.
        {
            progress = 1;
            currentLevelIndex = collectedLevel + 1;
        }

        achievement.CurrentLevel = currentLevelIndex;
        achievement.Progress = progress;
    }

    /// <summary>
    /// Returns the 0-based index of the first level below 100% together with its fraction. When
    /// every level is complete it returns the level count and 1. An unknown type stops on the first
    /// pass with index 0 and progress 0. Fewer than three levels logs an error and yields 0 and 0.
    /// </summary>
    private static void FindCurrentLevelProgress(AchievementRule achievementRule, out int currentLevelIndex, out float progress)
    {
        var levels = achievementRule.Levels;
        if (levels == null || levels.Count < 3)
        {
            Log.Error("Achievements", ErrorCode.MissingAchievementLevels, "Achievements." + achievementRule.Name + ".Levels.Count must be 3.");
            currentLevelIndex = 0;
            progress = 0;
            return;
        }

        // Find first level in the rule that has not been 100% completed.
        for (currentLevelIndex = 0; currentLevelIndex < levels.Count; ++currentLevelIndex)
        {
            var levelRule = levels[currentLevelIndex];
            switch (achievementRule.Type)
            {
            case AchievementType.CampaignChapterProgress:
                progress = CampaignChapterProgress(achievementRule, levelRule);
                break;
            case AchievementType.CurrencyGathered:
                progress = CurrencyGatheredProgress(achievementRule, levelRule);
                break;

            case AchievementType.LevelTypeWinCount:
                progress = LevelTypeWinCountProgress(achievementRule, levelRule);
                break;

            case AchievementType.MaxUpgradeLevel:
                progress = MaxUpgradeLevelProgress(achievementRule, levelRule);
                break;

            case AchievementType.PlayerLevel:
                progress = PlayerLevelProgress(achievementRule, levelRule);
                break;

            case AchievementType.UpgradeLevel:
                progress = UpgradeLevelProgress(achievementRule, levelRule);
                break;

            case AchievementType.UpgradeTypeLevelCount:
                progress = UpgradeTypeLevelCountProgress(achievementRule, levelRule);
                break;

            case AchievementType.UpgradeCount:
                progress = UpgradeCountProgress(achievementRule, levelRule);
                break;

            case AchievementType.UnitTypePlaceCount:
                progress = UnitTypePlaceCountProgress(achievementRule, levelRule);
                break;

            case AchievementType.SpellTypeCastCount:
                progress = SpellTypeCastCountProgress(achievementRule, levelRule);
                break;

            case AchievementType.VikingKillCount:
                progress = VikingKillCountProgress(achievementRule, levelRule);
                break;

            default:
                progress = 0;
                return;
            }

            // A level is not completed if progress is less than 100%.
            if (progress < 1)
                return;
        }

        // All levels are completed.
        currentLevelIndex = achievementRule.Levels.Count;
        progress = 1;
    }

    /// <summary>
    /// Gives the fraction of the level's target, capped at 1 once the target is reached. For
    /// example, a count of 30 against a target of 50 gives 0.6, and 80 against 50 gives 1.
    /// </summary>
    private static float Progress(AchievementLevelRule levelRule, long count)
    {
        return levelRule.Count <= count ? 1 : count / (float)levelRule.Count;
    }

    private static float MaxUpgradeLevelProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        // Uses the highest level of any upgrade of the rule's upgrade type.
        int upgradeLevel = Singleton<Upgrades>.Instance.MaxUpgradeLevel(achievementRule.UpgradeType);
        return Progress(levelRule, upgradeLevel);
    }

    private static float UpgradeLevelProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        // A missing upgrade counts as zero progress rather than an error.
        var upgrade = Singleton<Upgrades>.Instance.Upgrade(achievementRule.UpgradeName);
        if (upgrade == null)
            return 0;

        int upgradeLevel = upgrade.Level;
        return Progress(levelRule, upgradeLevel);
    }

    private static float UpgradeCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        // Uses the sum of levels across all upgrades of the type.
        int levelCount = Singleton<Upgrades>.Instance.UpgradeTypeLevelSum(achievementRule.UpgradeType);
        return Progress(levelRule, levelCount);
    }

    private static float UpgradeTypeLevelCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        // Counts upgrades of the type at or above this level rule's MinLevel, so each of the three
        // levels can set its own threshold.
        int levelCount = Singleton<Upgrades>.Instance.UpgradeTypeMinLevelCount(achievementRule.UpgradeType, levelRule.MinLevel);
        return Progress(levelRule, levelCount);
    }

    private static float CurrencyGatheredProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        // Kept as long so large currency totals reach Progress without narrowing.
        long currencyGathered = Currencies.Gathered(achievementRule.Currency);
        return Progress(levelRule, currencyGathered);
    }

    private static float LevelTypeWinCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        int winCount = GameProgress.GetWinCount(achievementRule.LevelType);
        return Progress(levelRule, winCount);
    }

    private static float UnitTypePlaceCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        if (achievementRule == null)
        {
            Log.WarnNullRef("Achievements", "AchievementRule");
            return 0;
        }
        var unitName = achievementRule.UnitName;
        if (String.IsNullOrEmpty(unitName))
            return 0;
        var placedCount = GameProgress.UnitPlaceCounts.TryGetValue(unitName);
        return Progress(levelRule, placedCount);
    }

    private static float PlayerLevelProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        // Ignores the rule and measures the player's experience level directly.
        var level = Experience.Level;
        return Progress(levelRule, level);
    }

    private static float SpellTypeCastCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        string spellName = achievementRule.SpellName;
        if (String.IsNullOrEmpty(spellName))
            return 0;
        var castCount = GameProgress.SpellCastCounts.TryGetValue(spellName);
        return Progress(levelRule, castCount);
    }

    private static float VikingKillCountProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        // An empty unit name means kills of every unit type are summed; otherwise only that type's
        // count is used.
        string unitTypeName = achievementRule.UnitName;
        if (String.IsNullOrEmpty(unitTypeName))
        {
            var totalKillCount = Singleton<GameProgress>.Instance.Data.VikingKillCounts.Values.Sum();
            return Progress(levelRule, totalKillCount);
        }

        var killCount = Singleton<GameProgress>.Instance.Data.VikingKillCounts.TryGetValue(unitTypeName);
        return Progress(levelRule, killCount);
    }

    private static float CampaignChapterProgress(AchievementRule achievementRule, AchievementLevelRule levelRule)
    {
        string campaignName = achievementRule.CampaignName;
        if (String.IsNullOrEmpty(campaignName))
            return 0;
        var campaignRule = Rules.Campaigns.TryGetValue(campaignName);
        if (campaignRule == null)
            return 0;
        // A chapter counts as completed when its last listed level is completed.
        var completedChapters = campaignRule.Chapters.Count(chapterRule => Levels.IsCompleted(chapterRule.LevelNames.Last()));
        return Progress(levelRule, completedChapters);
    }

    /// <summary>
    /// Sends the level already collected, not the one being collected. Does nothing when the entry
    /// has no uncollected reached level. The reply is handled by CollectCallback.
    /// </summary>
    public void Collect(Achievement achievement, Action callback = null)
    {
        if (!achievement.Collectable)
            return;
        LoginServer.Execute("Achievements/Collect", new AchievementRequest
        {
            AchievementId = achievement.AchievementRule.DbId,
            CollectedLevel = achievement.CollectedLevel
        }, res => CollectCallback(res, achievement, callback));
    }

    /// <summary>
    /// A null response is logged and the callback is not called. Otherwise the response is used
    /// only as a success signal, and recomputation uses whatever record the entry holds at that
    /// moment.
    /// </summary>
    private void CollectCallback(PlayerResponse res, Achievement achievement, Action callback)
    {
        if (res == null)
        {
            Log.ErrorNullRef("Achievements", "PlayerResponse", this);
            return;
        }
        UpdateAchievement(achievement);
        AnalyticsService.LogEvent(
            "AchievementCollect", 
            "AnalyticsId", achievement.AchievementRule.AnalyticsId,
            "Level", achievement.CurrentLevel,
            "TotalPlayTime", PlayTimeTracker.Instance.TotalPlayTime,
            "TownHallLevel", Brimedor.BuildingService.Instance.TownHallLevel,
            "ForestCampaignProgress", Levels.ForestProgress);
        if (callback != null)
            callback();
    }
    
    private static void ReportAchievementToThirdParty(string achievementName, int achievementLevel)
    {
        // Leave this empty.
    }

    /// <summary>
    /// Picks the reward of CurrentLevelRule, which is the next level to collect. Only one currency
    /// is returned, checked in the order gems, gold, supply. For example, gems 0 and gold 100 gives
    /// 100 gold, and all zero gives None.
    /// </summary>
    public static CurrencyValue AchievementCurrency(Achievement achievement)
    {
        if (achievement == null)
            return CurrencyValue.None;
        var levelRule = achievement.CurrentLevelRule;
        if (levelRule == null)
            return CurrencyValue.None;
        if (levelRule.Gems > 0)
            return new CurrencyValue(Currency.Gems, levelRule.Gems);
        if (levelRule.Gold > 0)
            return new CurrencyValue(Currency.Gold, levelRule.Gold);
        return levelRule.Supply > 0 ? new CurrencyValue(Currency.Supply, levelRule.Supply) : CurrencyValue.None;
    }

    /// <summary>
    /// Orders null or rule-less entries last, then collectable before non-collectable, then
    /// unfinished (collected below 3) before fully collected. Within those groups, higher Progress
    /// comes first, and ties fall back to ascending SortOrder.
    /// </summary>
    public static int SortAchievementStatus(Achievement x, Achievement y)
    {
        if (x == null || x.AchievementRule == null)
            return 1;
        if (y == null || y.AchievementRule == null)
            return -1;
        if (x.Collectable && !y.Collectable)
            return -1;
        if (!x.Collectable && y.Collectable)
            return 1;
        if (x.CollectedLevel < 3 && y.CollectedLevel == 3)
            return -1;
        if (x.CollectedLevel == 3 && y.CollectedLevel < 3)
            return 1;
        if (x.Progress > y.Progress)
            return -1;
        if (x.Progress < y.Progress)
            return 1;
        return x.AchievementRule.SortOrder.CompareTo(y.AchievementRule.SortOrder);
    }

    /// <summary>
    /// Pairs a rule with its server record. CurrentLevel and Progress are plain fields written by
    /// UpdateAchievement, while the other values are derived on each read.
    /// </summary>
    public class Achievement : ILocalizedName, ILocalizedDesc
    {
        public Achievement(AchievementRule achievementRule)
        {
            AchievementRule = achievementRule;
        }

        public DbAchievement DbAchievement { get; set; }

        public AchievementRule AchievementRule { get; private set; }

        public string NameLocalizationKey
        {
            get
            {
                // Name could be dynamic for different levels.
                return CurrentLevelRule != null ? CurrentLevelRule.NameLocalizationKey : AchievementRule.NameLocalizationKey;
            }
            // Assignments are ignored; the key is always derived from the rules.
            set { }
        }

        public string DescLocalizationKey
        {
            get
            {
                // Desc could be dynamic for different levels.
                return CurrentLevelRule != null ? CurrentLevelRule.DescLocalizationKey : AchievementRule.DescLocalizationKey;
            }
            set { }
        }

        /// <summary>
        /// The 1-based level reached but not yet shown beyond, from 0 to 3; UpdateAchievement keeps
        /// it at most one above CollectedLevel.
        /// </summary>
        public int CurrentLevel;

        public int Count
        {
            get { return CurrentLevelRule != null ? CurrentLevelRule.Count : 0; }
        }

        public int MinLevel
        {
            get { return CurrentLevelRule != null ? CurrentLevelRule.MinLevel : 0; }
        }

        public int CollectedLevel
        {
            // With no server record, nothing counts as collected.
            get { return DbAchievement != null ? DbAchievement.Level : 0; }
        }

        public bool Collectable
        {
            // The upper bound keeps a fully collected entry, with CurrentLevel 3 and
            // CollectedLevel 3, from ever qualifying.
            get { return CollectedLevel < CurrentLevel && (CurrentLevel <= 3); }
        }

        public bool Finished
        {
            // Compares Progress to 1 within Epsilon instead of using exact equality.
            get { return Collectable && Mathf.Abs(Progress - 1) < Mathf.Epsilon; }
        }

        public AchievementLevelRule CurrentLevelRule
        {
            get
            {
                if (AchievementRule == null)
                    return null;
                if (AchievementRule.Levels == null)
                    return null;
                // The index equals the collected count, so collected 1 selects Levels[1], the
                // second level; collected 3 clamps to the last level.
                int currLevel = Mathf.Min(CollectedLevel, AchievementRule.Levels.Count - 1);
                return AchievementRule.Levels[currLevel];
            }
        }

        public float Progress;

        public string Name
        {
            get { return AchievementRule != null ? AchievementRule.Name : null; }
        }

        public override string ToString()
        {
            // Serializes only the server record, not the rule or the computed fields.
            return RestTools.ToJson(DbAchievement);
        }
    }
}
