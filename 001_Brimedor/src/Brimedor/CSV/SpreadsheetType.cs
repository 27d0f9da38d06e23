/*
 * Identifies a rules spreadsheet: power curves, unit sides, buffs, buildings, spells, upgrades or
 * campaign.
 */
namespace Brimedor.CSV
{
	public enum SpreadsheetType
	{
		PowerCurveRules,
		TrollUnitRules,
		VikingUnitRules,
		BuffRules,
		BuildingRules,
		SpellRules,
		UpgradeRules,
		CampaignRules
	}
}
