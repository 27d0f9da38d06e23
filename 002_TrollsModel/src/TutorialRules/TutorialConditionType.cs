/*
 * Conditions a tutorial can test about upgrades, stages, selections, currency, achievements and
 * push notifications. Most come in pairs in which the Not form directly follows its positive form.
 * Because values are implicit, each negation is its partner's value plus one.
 */
namespace TrollsModel.TutorialRules
{
  public enum TutorialConditionType
  {
    HasUpgrade,
    NotHasUpgrade,
    IsUpgrading,
    NotIsUpgrading,
    IsUpgradeCollectable,
    NotIsUpgradeCollectable,
    HasPlayedStage,
    NotHasPlayedStage,

    HasPlayedMovie,
    NotHasPlayedMovie,

    AchievementCollectable,
    AchievementCollected,
    AnyAchievementCollectable,

    IsMineFillMoreThan,

    AnyUpgradeAvailable,
    AnyUpgradeCollectable,
    IsUpgradeSelected,
    NotIsUpgradeSelected,

    IsCampaignSelected,
    NotIsCampaignSelected,

    IsStageSelected,
    NotIsStageSelected,

    HasCurrency,
    NotHasCurrency,

    ViewedLocation,
    NotViewedLocation,

    HasAccountName,
    NotHasAccountName,

    HasPlayedLeague,
    NotHasPlayedLeague,

    HasAvailableWorkers,
    NotHasAvailableWorkers,

    /// <summary>
    /// This pair contrasts LessThan with MoreThan rather than using a Not form.
    /// </summary>
    IsStorageFillLessThan,
    IsStorageFillMoreThan,

    AnyUpgradeStarted,

    IsPushEnabled,
    NotIsPushEnabled,

    HasAskedForPushCountLessThan,
    HasAskedForPushCountMoreThan,

    HasLocalPushData,
    NotHasLocalPushData,

    HasLocalPushDataUpgrade,
    NotHasLocalPushDataUpgrade,
  }
}
