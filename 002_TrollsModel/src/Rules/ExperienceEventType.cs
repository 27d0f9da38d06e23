/*
 * Three experience event kinds, with AchievementCollected as the default zero value.
 */
namespace TrollsModel.Rules
{
	public enum ExperienceEventType
	{
		AchievementCollected,
		LevelWon,
		UpgradeCollected
	}
}
