namespace TrollsModel
{
	/// <summary>
	/// Tutorials compare stored values of this enum, so new entries belong at the end to keep the
	/// existing numbers. None is 0, the default.
	/// </summary>
	public enum LocationType
	{
		None,
		
		Achievements,
		
		/// <summary>
		/// Spell selection in unit selection (subscreen).
		/// </summary>
		ArmySelectSpell,
		
		/// <summary>
		/// Unit selection in army selection (subscreen).
		/// </summary>
		ArmySelectUnit,
		
		/// <summary>
		/// Ultimate selection in unit selection (subscreen).
		/// </summary>
		ArmySelectUltimate,
		
		GemShop,
		
		GoldShop,
		
		SupplyShop,
		
		WorkerShop,
		
		Village,
		
		Barracks,
		
		WizardTower,
		
		Campaign,
		
		Upgrade,
		
		Unlock,
		
		Army,
		
		Loading,
		
		/// <summary>
		/// Collecting building, achievement, etc.
		/// </summary>
		Collect,
		
		League,
		
		AccountName,
		
		LeagueSelection,
		
		AchievementCollect,
		
		WorkerBusy,
		
		SupplyOffer,
		
		GoldOffer,
		
		GoldHarvest,
		
		SupplyHarvest,
		
		VillageShop,

		DailyCurrency,

		Connection,

		Push
	}
}
