/*
 * Awards experience for won levels, collected upgrades and collected achievements, and derives a
 * player level from the total. The amount for each event type is read from the settings rules.
 * Static handlers attach in Start. Each award is added to GameProgress, marked dirty and then
 * reported through ExperienceGained.
 */
using System;
using TrollsModel.Rules;
using UnityEngine;

public class Experience : MonoBehaviour
{
    public static event Action<int> ExperienceGained;

    private void Start()
    {
        // Handlers are static, so they are removed before adding and a started instance never
        // adds a second subscription.
        Stage.LevelEndedEvent -= OnLevelEndedEvent;
        Stage.LevelEndedEvent += OnLevelEndedEvent;
        Upgrades.UpgradeCollected -= OnUpgradeCollected;
        Upgrades.UpgradeCollected += OnUpgradeCollected;
        Achievements.Collected -= OnAchievementCollected;
        Achievements.Collected += OnAchievementCollected;
    }

    public static int Level
    {
        get
        {
            // Level is ceil((XP/1000)^0.8). Example: 500 XP gives 0.57, rounded up to 1; 1000
            // gives 1; 2000 gives 1.74, rounded up to 2; and 0 gives 0.
            return (int)Mathf.Ceil(Mathf.Pow(GameProgress.Experience, 0.8f) / Mathf.Pow(1000f, 0.8f));
        }
    }

    public static int XP
    {
        get
        {
            return GameProgress.Experience;
        }
    }

    private static void OnAchievementCollected(AchievementLevelRule achievementLevelRule)
    {
        GainExperience(ExperienceEventType.AchievementCollected);
    }

    private static void OnUpgradeCollected(Upgrade upgrade)
    {
        GainExperience(ExperienceEventType.UpgradeCollected);
    }

    private static void OnLevelEndedEvent(LevelRule levelDesc, LevelEndType levelEndType)
    {
        // Only victories award experience, and other end types are ignored.
        if (levelEndType == LevelEndType.Victory)
        {   
            GainExperience(ExperienceEventType.LevelWon);
        }
    }

    private static void GainExperience(ExperienceEventType xpType)
    {
        SettingsRule settingsRule = Rules.Settings;

        // Missing settings or a missing table log an error and award nothing, and the event is not
        // raised.
        if (settingsRule == null)
        {
            Log.ErrorNullRef("Experience", "settingsRule");
            return;
        }

        var dictionary = settingsRule.Experience;

        if (dictionary == null)
        {
            Log.ErrorNullRef("Experience", "dictionary");
            return;
        }

        int amount = dictionary.TryGetValue(xpType);

        GameProgress.Experience += amount;
        GameProgress.Instance.SetDirty();

        if (ExperienceGained != null)
        {
            ExperienceGained(amount);
        }
    }
}
