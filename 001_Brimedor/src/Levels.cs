/*
 * Tracks the player's progress through level rules. Stars, attempts and unlocked level names are
 * read from and written to GameProgress.Instance.Data, while level, chapter and campaign
 * definitions are read from Rules. Complete stores the best star count through UpdateStars and, on
 * a first completion, dispatches by LevelType. For campaign levels it unlocks the NextLevels and
 * raises LevelCompleted, ChapterComplete and CampaignComplete as they apply. Availability is
 * computed rather than stored: a level is available when it is AlwaysUnlocked or any previous
 * level has a star. Building upgrades feed in through the UpgradeCollected handler registered in
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class Levels : Singleton<Levels>
{
    /// <summary>
    /// Raised with the level name from each of the three completion paths, but only on a level's
    /// first completion.
    /// </summary>
    public static event Action<string> LevelCompleted;
    /// <summary>
    /// Raised with the chapter Name when a campaign level that is last in its chapter is completed
    /// for the first time.
    /// </summary>
    public static event Action<string> ChapterComplete;
    /// <summary>
    /// Raised with the level's GroupName, which is the name used to look up its campaign.
    /// </summary>
    public static event Action<string> CampaignComplete;

    protected override void Initialize()
    {
        // UpgradeCollected is static, so removing the handler before adding it keeps one
        // subscription even if Initialize runs more than once.
        Upgrades.UpgradeCollected -= UnlockChapterThatRequiresBuilding;
        Upgrades.UpgradeCollected += UnlockChapterThatRequiresBuilding;
    }

    /// <summary>
    /// When a building is upgraded to a particular level, this method unlocks all campaigns and
    /// levels that require it.
    /// </summary>
    private void UnlockChapterThatRequiresBuilding(Upgrade upgrade)
    {
        // Only building upgrades can gate chapters, so other upgrade types return at once.
        if (upgrade.Type != UpgradeType.Building) return;
        foreach (CampaignRule c in Rules.Campaigns.Values)
        {
            foreach (var chapter in c.Chapters)
            {
                Upgrade building = Upgrades.Instance.Upgrade(chapter.RequiresBuilding);
                // Compares object identity with the collected upgrade, so only chapters gated by
                // this exact building instance are considered.
                if (!ReferenceEquals(building, upgrade)) continue;
                int buildingLevel = building.Level;
                // For example, a chapter that needs building level 2 passes at level 2 or 3 and is
                // skipped at level 1.
                if (buildingLevel >= chapter.RequiresBuildingLevel &&
                    !chapter.LevelNames.IsNullOrEmpty())
                {
                    string firstLevel = chapter.LevelNames[0];
                    LevelRule levelRule = Get(firstLevel);
                    // The building alone is not enough: the first level must also be
                    // AlwaysUnlocked or follow a completed level.
                    if (!IsAvailable(levelRule))
                        continue;
                    
                    Unlock(firstLevel);
                }
            }
        }
    }

    public static bool IsTutorial(LevelRule levelRule)
    {
        // A tutorial level stops counting as a tutorial once it has at least one star.
        return levelRule != null && levelRule.Tutorial && !IsCompleted(levelRule);
    }

    public static bool IsLastChapter(CampaignChapterRule chapter, CampaignRule campaign = null)
    {
        if (campaign == null)
        {
            // Callers that already hold the campaign can pass it to skip this lookup.
            campaign = GetCampaign(chapter);
        }
        // For example, with 4 chapters only index 3 is last. A chapter missing from the list gives
        // -1, which matches only when the list is empty.
        return campaign.Chapters.IndexOf(chapter) == campaign.Chapters.Count - 1;
    }

    public static bool IsLastLevel(CampaignChapterRule chapter, string levelName)
    {
        // An unknown level name is logged and reported as not last, rather than throwing.
        if (!chapter.LevelNames.Contains(levelName))
        {
            Log.Error("Level", ErrorCode.KeyNotFoundInCache, "LevelName was not a part of the chapter: " + chapter.Name);
            return false;
        }
        return chapter.LevelNames.IndexOf(levelName) == chapter.LevelNames.Count - 1;
    }

    public static bool IsCompleted(string levelName)
    {
        if (string.IsNullOrEmpty(levelName)) return false;
        // A stage counts as completed only with at least one star. Entries created by
        // IncrementAttempts have zero stars, so levels that were tried but not won are not
        // completed.
        var stageData = GameProgress.Instance.Data.Stages.TryGetValue(levelName);
        return stageData != null && stageData.Stars > 0;
    }

    public static bool IsCompleted(LevelRule level)
    {
        return level != null && IsCompleted(level.Name);
    }

    private static bool IsUnlocked(LevelRule level)
    {
        // Being unlocked means the name is in LevelsUnlocked. This is separate from IsAvailable,
        // and CompleteUnlock removes names from this set again.
        return level != null && GameProgress.Instance.Data.LevelsUnlocked.Contains(level.Name);
    }

    /// <summary>
    /// UI/UX implementation for determining whether or not a level is accessible
    /// and can be opened and played, is based on checking whether the previous
    /// level or any of its previous levels have been completed.
    /// </summary>
    private static bool IsAvailable(LevelRule level)
    {
        if (level.AlwaysUnlocked) return true;
        // A level with no PrevLevels is never available unless it is AlwaysUnlocked.
        if (level.PrevLevels == null) return false;
        // One completed previous level is enough. For example, PrevLevels ["A","B"] with only B
        // starred returns true.
        for (int i = 0; i < level.PrevLevels.Count; i++)
        {
            string prevLevel = level.PrevLevels[i];
            if (IsCompleted(prevLevel))
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsCampaignLevel(LevelRule level)
    {
        return level != null && level.Type == LevelType.Campaign;
    }

    public static void CompleteUnlock(LevelRule level)
    {
        // Drops the name from the unlocked set, then lets GameProgress recompute the current stage
        // for this level.
        GameProgress.Instance.Data.LevelsUnlocked.Remove(level.Name);
        GameProgress.UpdateCurrentStage(level);
    }

    private static void Unlock(string levelName)
    {
        if (string.IsNullOrEmpty(levelName))
        {
            Log.ErrorNullRef("Level", "levelName");
            return;
        }

        // Duplicate unlocks are ignored, so UpdateCurrentStage only runs for names newly added.
        if (GameProgress.Instance.Data.LevelsUnlocked.Contains(levelName)) return;

        GameProgress.Instance.Data.LevelsUnlocked.Add(levelName);
        GameProgress.UpdateCurrentStage(Get(levelName));
    }

    public static void Complete(string levelName, int stars)
    {
        var level = Get(levelName);
        if (level == null)
        {
            Log.ErrorNullRef("Level", "Level from " + levelName, Instance);
            return;
        }

        // Completion must be read before UpdateStars writes the stars that IsCompleted checks.
        // Otherwise every first win would look like a replay.
        bool alreadyCompleted = IsCompleted(level);
        UpdateStars(levelName, stars);
        // Replays only raise the stored best star count; unlocks and events run once. A first call
        // with zero stars still runs the completion path and leaves the level uncompleted, so a
        // later call runs it again.
        if (alreadyCompleted) return;
        
        switch (level.Type)
        {
            case LevelType.Campaign:
                CompleteCampaignLevel(level);
                break;
            // Levels of type None are handled as tutorial levels.
            case LevelType.None:
                CompleteTutorialLevel(level);
                break;
            case LevelType.League:
                CompleteLeagueLevel(level);
                break;
            default:
                Log.Error("Level", ErrorCode.Misconfigured, "Could not complete level - did not recognise type: " + Enum.GetName(typeof (LevelType), level.Type));
                break;
        }
    }

    private static void CompleteTutorialLevel(LevelRule level)
    {
        if (LevelCompleted != null) LevelCompleted(level.Name);
    }

    private static void CompleteLeagueLevel(LevelRule level)
    {
        if (LevelCompleted != null) LevelCompleted(level.Name);
    }

    public static void IncrementAttempts(string levelName)
    {
        // The first attempt creates an entry with Attempts 1 and no stars.
        var stageData = GameProgress.Instance.Data.Stages.TryGetValue(levelName);
        if (stageData != null)
        {
            stageData.Attempts++;
        }
        else
        {
            GameProgress.Instance.Data.Stages[levelName] =
                new StageData {Attempts = 1};
        }
        // Flags GameProgress as changed in both branches.
        GameProgress.Instance.SetDirty();
    }

    public static int Attempts(string levelName)
    {
        var stageData = GameProgress.Instance.Data.Stages.TryGetValue(levelName);
        return stageData != null ? stageData.Attempts : 0;
    }

    private static void UpdateStars(string levelName, int stars)
    {
        // Keeps the best result. For example, stored 2 with new 1 stays 2, while new 3 becomes 3.
        var stageData = GameProgress.Instance.Data.Stages.TryGetValue(levelName);
        if (stageData == null)
        {
            // A level completed without a prior IncrementAttempts call gets an entry counting one
            // attempt.
            GameProgress.Instance.Data.Stages[levelName] =
                new StageData {Attempts = 1, Stars = stars};
            GameProgress.Instance.SetDirty();
        }
        else if (stars > stageData.Stars)
        {
            stageData.Stars = stars;
            GameProgress.Instance.SetDirty();
        }
    }

    private static int Stars(LevelRule rule)
    {
        string levelName = rule.Name;
        var stageData = GameProgress.Instance.Data.Stages.TryGetValue(levelName);
        return stageData != null ? stageData.Stars : 0;
    }

    public static int Stars(CampaignRule rule)
    {
        // Adds StageInCampaign's value over every stored stage entry. Stages whose key has no
        // level rule, or whose GroupName differs from the campaign name, add 0.
        return GameProgress.Instance.Data.Stages.FindSum(kv => StageInCampaign(rule, kv));
    }

    public static int TotalStars(CampaignRule rule)
    {
        // Assumes three stars per level, so 12 levels give 36.
        return rule.LevelNames.Count * 3;
    }

    private static int StageInCampaign(CampaignRule rule, KeyValuePair<string, StageData> kvStage)
    {
        var stageData = kvStage.Value;
        var level = Rules.Levels.TryGetValue(kvStage.Key);
        return level != null && stageData != null && rule != null && level.GroupName == rule.Name ? stageData.Stars : 0;
    }

    private static void CompleteCampaignLevel(LevelRule level)
    {
        bool chapterComplete = false;
        bool campaignComplete = false;

        string levelName = level.Name;
        // The chapter is resolved through the campaign named by GroupName and the chapter named by
        // SubGroupName.
        CampaignChapterRule chapter = GetCampaignChapter(level);

        if (level.NextLevels != null)
        {
            // Every next level is unlocked; Unlock skips names already unlocked.
            for (int i = 0; i < level.NextLevels.Count; i++)
            {
                Unlock(level.NextLevels[i]);
            }
        }

        // The campaign completes only when the last level of the last chapter is first completed.
        // For example, finishing level 3 of 3 in chapter 2 of 2 raises all three events.
        if (IsLastLevel(chapter, levelName))
        {
            chapterComplete = true;

            if (IsLastChapter(chapter))
            {
                campaignComplete = true;
            }
        }
        GameProgress.Instance.SetDirty();

        // Events fire after progress is updated and marked dirty, in the order level, chapter,
        // campaign, so listeners see the new state.
        if (LevelCompleted != null) LevelCompleted(levelName);
        if (chapterComplete && ChapterComplete != null) ChapterComplete(chapter.Name);
        if (campaignComplete && CampaignComplete != null) CampaignComplete(level.GroupName);
    }

    public static LevelRule Get(string levelName)
    {
        // Returns null for names with no rule; Complete checks for this.
        return Rules.Levels.TryGetValue(levelName);
    }

    public static List<LevelRule> GetAll(List<string> levelNames)
    {
        List<LevelRule> levels = new List<LevelRule>();
        // Unknown names are logged and skipped, so the result can be shorter than the input.
        for (int i = 0; i < levelNames.Count; i++)
        {
            var levelRule = Rules.Levels.TryGetValue(levelNames[i]);
            if (levelRule != null)
            {
                levels.Add(levelRule);
            }
            else
            {
                Log.Error("Level", ErrorCode.MisspelledEntry, "No level rule exists with the name: " + levelNames[i]);
            }
        }
        return levels;
    }

    public static List<Level> AllLevels(List<LevelRule> levelRules = null)
    {
        if (levelRules == null)
        {
            // Convert to list for load and performance balance - these are globals rules
            // and should not change during a run.
            levelRules = Rules.Levels.Values.ToList();
        }
        List<Level> levels = new List<Level>();
        // Completed and Stars are captured when the list is built, while Available and Unlocked on
        // Level are recomputed on every read.
        for (int i = 0; i < levelRules.Count; i++)
        {
            var level = levelRules[i];
            levels.Add(new Level
            {
                LevelRule = level,
                Completed = IsCompleted(level),
                Stars = Stars(level)
            });
        }
        return levels;
    }

    public static CampaignChapterRule GetNext(CampaignChapterRule chapter)
    {
        if (string.IsNullOrEmpty(chapter.CampaignName))
        {
            return null;
        }
        CampaignRule campaign;
        if (Rules.Campaigns.TryGetValue(chapter.CampaignName, out campaign))
        {
            var nextChapter = campaign.NextChapter(chapter);

            // A ComingSoon chapter is reported the same way as having no next chapter.
            if (nextChapter != null && nextChapter.ComingSoon)
                return null;
            
            return nextChapter;
        }
        Log.Error("Level", ErrorCode.MisspelledEntry, " could not find campaign for chapter: " + chapter.CampaignName);
        return null;
    }
    
    public static CampaignChapterRule GetPrevious(CampaignChapterRule chapter)
    {
        if (string.IsNullOrEmpty(chapter.CampaignName))
        {
            return null;
        }
        CampaignRule campaign;
        if (Rules.Campaigns.TryGetValue(chapter.CampaignName, out campaign))
        {
            var prevChapter = campaign.PreviousChapter(chapter);
            // ComingSoon chapters are hidden here in the same way as in GetNext.
            if (prevChapter != null && prevChapter.ComingSoon)
            {
                return null;
            }
            return prevChapter;
        }
        Log.Error("Level", ErrorCode.MisspelledEntry, " could not find campaign for chapter: " + chapter.CampaignName);
        return null;
    }

    public static List<LevelRule> GetCampaignLevelRules<T>(T levelContainer) where T : class, ILevelContainer, INamedRule
    {
        List<LevelRule> levels = new List<LevelRule>();
        // A null container or name list gives an empty list. Unknown names are skipped without
        // logging, unlike GetAll.
        if (levelContainer == null || levelContainer.LevelNames == null) return levels;
        for (int i = 0; i < levelContainer.LevelNames.Count; i++)
        {
            LevelRule level;
            if (Rules.Levels.TryGetValue(levelContainer.LevelNames[i], out level))
            {
                levels.Add(level);
            }
        }
        return levels;
    }

    /// <summary>
    /// Linear search by Name where the first match wins. An empty name, an empty list or no match
    /// logs an error and returns null.
    /// </summary>
    private static T FindRuleByName<T>(IList<T> rules, string name) where T : class, INamedRule, ILevelContainer
    {
        if (string.IsNullOrEmpty(name))
        {
            Log.Error("Level", ErrorCode.NullOrEmpty, "No rule name was null/empty '" + typeof (T).ToString() + "'");
            return null;
        }
        if (rules == null || rules.Count == 0)
        {
            Log.ErrorNullRef("Level", "No rules found for '" + typeof (T).ToString() + "'");
            return null;
        }
        for (int i = 0; i < rules.Count; i++)
        {
            if (rules[i].Name == name)
            {
                return rules[i];
            }
        }
        Log.Error("Level", ErrorCode.MisspelledEntry, "No matching rule found for '" + typeof (T).ToString() + "' with name " + name);
        return null;
    }

    public static CampaignRule GetCampaign(LevelRule level)
    {
        if (level == null)
        {
            Log.ErrorNullRef("Level", "level");
            return null;
        }
        // A level without a GroupName belongs to no campaign and returns null without logging.
        if (string.IsNullOrEmpty(level.GroupName))
        {
            return null;
        }
        return CampaignRule(level.GroupName);
    }

    public static CampaignRule GetCampaign(CampaignChapterRule chapter)
    {
        return CampaignRule(chapter.CampaignName);
    }

    private static CampaignRule CampaignRule(string campaignName)
    {
        CampaignRule campaign;
        // The lookup runs only once Rules exists and is loaded; before that the call logs and
        // returns null.
        if (Rules.HasInstance() && Rules.IsLoaded && Rules.Campaigns.TryGetValue(campaignName, out campaign))
        {
            return campaign;
        }
        // Expecting error for levels in testing without chapter/campaign rules
        Log.Error("Level", ErrorCode.KeyNotFoundInCache, "Could not load campaign named: " + campaignName);
        return null;
    }

    public static bool IsCampaignChapterAvailable(CampaignChapterRule chapter)
    {
        // Both gates must pass, and the building gate is checked first.
        return HasRequiredBuilding(chapter)
               && HasRequiredCampaignProgress(chapter);
    }

    private static bool HasRequiredBuilding(CampaignChapterRule chapter)
    {
        if (chapter == null)
        {
            Log.Error("Level", ErrorCode.ContainerEmpty,
                "Campaign Chapter Rule was null");
            return false;
        }

        if (string.IsNullOrEmpty(chapter.RequiresBuilding))
        {
            // Don't need a building upgrade to access this chapter
            return true;
        }

        if (!Upgrades.HasInstance())
        {
            Log.Error("Level", ErrorCode.KeyNotFoundInCache,
                "Upgrades is not available. Are startup scripts initialised?");
            return false;
        }

        Upgrade building = Upgrades.Instance.Upgrade(chapter.RequiresBuilding);
        if (building != null)
        {
            int buildingLevel = building.Level;
            // For example, a chapter that needs building level 3 is closed while the building is
            // at level 2.
            if (buildingLevel < chapter.RequiresBuildingLevel)
            {
                return false;
            }
            return true;
        }

        Log.Error("Level", ErrorCode.MisspelledEntry,
            "Required building for chapter '" + chapter.Name + "' does is not a valid upgrade: '" +
            chapter.RequiresBuilding + "'");
        return false;
    }

    private static bool HasRequiredCampaignProgress(CampaignChapterRule chapter)
    {
        // Campaign progress is judged only by whether the chapter's first level is available.
        return chapter != null && IsAvailable(Get(chapter.LevelNames[0]));
    }

    public static CampaignChapterRule GetCampaignChapter(LevelRule level)
    {
        if (!IsCampaignLevel(level)) return null;
        CampaignRule campaign = GetCampaign(level);
        if (campaign != null)
        {
            // The chapter is matched by the level's SubGroupName among the campaign's chapters.
            return FindRuleByName(campaign.Chapters, level.SubGroupName);
        }
        return null;
    }

    public static void UpdateLevelTitle(LevelRule levelRule, LocalizedText text)
    {
        if (levelRule == null)
        {
            Log.ErrorNullRef("Level", "Could not update title of level as the LevelRule is null");
            return;
        }
        switch (levelRule.Type)
        {
            case LevelType.Campaign:
                if (!string.IsNullOrEmpty(levelRule.GroupName))
                {
                    var campaignChapter = GetCampaignChapter(levelRule);
                    if (campaignChapter != null)
                    {
                        // The number shown is 1-based, so the third level of a chapter shows 3. A
                        // level missing from the chapter gives -1 and shows 0.
                        var levelIndex = campaignChapter.LevelNames.IndexOf(levelRule.Name);
                        text.UpdateLayout(levelRule.NameLocalizationKey, campaignChapter.Index, levelIndex + 1);
                    }
                }
                break;
            default:
                // Non-campaign levels are numbered from their previous-level count. For example,
                // two PrevLevels give 3.
                text.UpdateLayout(levelRule.NameLocalizationKey, (levelRule.PrevLevels != null ? levelRule.PrevLevels.Count : 0) + 1);
                break;
        }
    }

    public static Sprite LoadBackground(GeneratedLevel level, string spriteName)
    {
        var background = level.Background;
        // Loads every sprite under "Campaigns/" plus the background sprite name and returns the
        // first one named spriteName, or the default when none matches.
        string path = "Campaigns/" + background.Sprite;
        Sprite[] sprites = Resources.LoadAll<Sprite>(path);
        return sprites.FindFirstOrDefault(s => s.name == spriteName);
    }

    public static int ForestProgress
    {
        get
        {
            var campaign = CampaignRule("Forest");
            var levelNames = campaign.LevelNames;
            int lastCompleted = 0;
            // Counts consecutive completed levels from the start of the Forest campaign and stops
            // at the first gap. For example, with levels 1 and 2 done, 3 not done and 5 done, the
            // result is 2.
            for ( ; lastCompleted < levelNames.Count; lastCompleted++)
            {
                var levelName = levelNames[lastCompleted];
                if (!IsCompleted(levelName)) break;
            }
            return lastCompleted;
        }
    }

    public class Level
    {
        public LevelRule LevelRule { get; set; }
        public bool Available { get { return LevelRule.AlwaysUnlocked || IsAvailable(LevelRule); } }
        public bool Completed { get; set; }
        public bool Unlocked { get { return IsUnlocked(LevelRule); } }
        public int Stars { get; set; }

        public bool Golden { get
        {
            // Golden needs completion and more than two stars, so 3 stars under the per-level
            // maximum used by TotalStars.
            return Completed && Stars > 2;
        } }
    }
}
