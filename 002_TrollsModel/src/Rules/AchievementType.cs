/*
 * Achievement categories numbered 0 through 13. Because the numbers are explicit, each member
 * keeps its integer value even if the members are reordered.
 */
namespace TrollsModel.Rules
{
	public enum AchievementType
	{
		Special = 0,
		UpgradeLevel = 1,
		UpgradeTypeLevelCount = 2,
		UpgradeCount = 3,
		MaxUpgradeLevel = 4,
		CurrencyGained = 5,
		CurrencyGathered = 6,
		CurrencyPurchased = 7,
		LevelTypeWinCount = 8,
		UnitTypePlaceCount = 9,
		PlayerLevel = 10,
		SpellTypeCastCount = 11,
		CampaignChapterProgress = 12,
		VikingKillCount = 13
	}
}
