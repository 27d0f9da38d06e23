/*
 * Builds a dialog that lists upgrade slots: upgrades in progress or completed, one row per free
 * building worker, one row per upgradable building type not already covered, and a hire-worker row
 * last. While the dialog is open it rebuilds the whole list whenever rules change or an upgrade
 * starts, completes or is collected, and Close removes those same handlers. Static helpers send
 * the selection of an upgrade either to buildings or to other player entities, based on the type
 * in the upgrade rule.
 */
using System;
using System.Collections.Generic;

using Brimedor;
using Brimedor.StateMachine;
using Brimedor.Village;

using Polyglot;

using TrollsModel.Rules;


using UnityEngine;


public class AvailableUpgradePanel : StateDialogSingleton<AvailableUpgradePanel>
{
	[SerializeField] private LocalizedText title;
	[SerializeField] private GameObject entryPrefab;
	[SerializeField] private Transform entryContent;

	[SerializeField] private FSMState off;

	private readonly List<AvailableUpgradeEntry> entries = new List<AvailableUpgradeEntry>();


	protected override void Initialize()
	{
		base.Initialize();

		title.Key = "CURRENT_UPGRADE_TITLE";
	}

	protected override void Open()
	{
		base.Open();

		// UpdateList is subscribed here, so rule changes rebuild the list only while the dialog is
		// open.
		Rules.AddRulesChangedListener(UpdateList, true);

		Upgrades.UpgradeCompleted += OnUpgradeChanged;
		Upgrades.UpgradeStarted += OnUpgradeChanged;
		Upgrades.UpgradeCollected += OnUpgradeChanged;
	}

	private void OnUpgradeChanged(Upgrade upgrade)
	{
		UpdateList();
	}

	protected override void Close()
	{
		Rules.DeregisterRulesChangedListener(UpdateList);
		Upgrades.UpgradeCompleted -= OnUpgradeChanged;
		Upgrades.UpgradeStarted -= OnUpgradeChanged;
		Upgrades.UpgradeCollected -= OnUpgradeChanged;

		base.Close();
	}

	private void UpdateList()
	{
		if (Upgrades.HasInstance() == false)
		{
			return;
		}

		// Every existing row is destroyed and the list is rebuilt from scratch on each update.
		for (int i = entryContent.childCount - 1; i >= 0; --i)
		{
			var child = entryContent.GetChild(i);
			Destroy(child.gameObject);
		}

		// Only in-progress and completed rows are added to entries, so CreateBuildings must run
		// after CreateInProgress to skip building types that already have such a row.
		entries.Clear();
		CreateInProgress();
		CreateAvailableWorkers();
		CreateBuildings();
		CreateHireWorker();
	}

	private void CreateBuildings()
	{
		var allEntities = Rules.VillageEntities;
		foreach (var entity in allEntities)
		{
			var rule = entity.Value;
			if (string.IsNullOrEmpty(rule.UpgradeName))
			{
				continue;
			}

			var upgrade = Upgrades.Instance.Upgrade(rule.UpgradeName);
			// Buildings with no upgrade record, a level of 0 or below, or no upgrade type produce
			// no row.
			if (upgrade == null || upgrade.Level <= 0 || rule.UpgradeType == UpgradeType.None)
			{
				continue;
			}

			var anyEntryOfType = entries.FindAny(upgradeEntry => rule.IsAnyUpgradeType(upgradeEntry.Type));
			if (anyEntryOfType)
			{
				continue;
			}

			var item = PoolService.Get<AvailableUpgradeEntry>(entryPrefab, entryContent);
			item.UpdateBuilding(rule.UpgradeType);
		}
	}

	private void CreateInProgress()
	{
		foreach (var upgrade in Upgrades.Instance.InProgressOrCompletedUpgrades)
		{
			if (upgrade == null)
			{
				continue;
			}

			var entry = PoolService.Get<AvailableUpgradeEntry>(entryPrefab, entryContent);
			if (upgrade.Completed)
			{
				entry.UpdateCompleted(upgrade);
			}
			else
			{
				entry.UpdateInProgress(upgrade);
			}

			entries.Add(entry);
		}
	}

	private void CreateAvailableWorkers()
	{
		// AvailableWorkers returns a count, so 2 free building workers yield two worker rows.
		var availableWorkers = Upgrades.Instance.AvailableWorkers(UpgradeType.Building);
		for (int i = 0; i < availableWorkers; ++i)
		{
			var item = PoolService.Get<AvailableUpgradeEntry>(entryPrefab, entryContent);
			item.UpdateWorker();
		}
	}

	private void CreateHireWorker()
	{
		var item = PoolService.Get<AvailableUpgradeEntry>(entryPrefab, entryContent);
		item.UpdateHireWorker();
	}

	public Coroutine SelectAndCollect(Upgrade upgrade)
	{
		FSMService.Go(off);
		return SelectAndCollect(this, upgrade);
	}

	/// <summary>
	/// Building upgrades go through BuildingService, and every other upgrade type falls through to
	/// PlayerEntityService.
	/// </summary>
	public static Coroutine SelectAndCollect(MonoBehaviour instance, Upgrade upgrade)
	{
		var upgradeRule = Upgrades.UpgradeRule(upgrade);
		switch (upgradeRule.Type)
		{
			case UpgradeType.Building:
				return BuildingService.SelectAndCollectBuilding(instance, upgrade);
		}

		return PlayerEntityService.SelectPlayerEntity(instance, upgrade);
	}

	public static Coroutine Select(MonoBehaviour instance, Upgrade upgrade)
	{
		var upgradeRule = Upgrades.UpgradeRule(upgrade);
		switch (upgradeRule.Type)
		{
			case UpgradeType.Building:
				return BuildingService.SelectBuilding(instance, upgrade);
		}

		return PlayerEntityService.SelectPlayerEntity(instance, upgrade);
	}

	/// <summary>
	/// Picks a random upgradable entity of the given type. It loads the unlock scene at level 0 and
	/// the upgrade scene otherwise, and returns null when no entity is found.
	/// </summary>
	public Coroutine SelectRandomUpgradableEntityOfType(UpgradeType upgradeType)
	{
		var upgrade = PlayerEntityService.RandomUpgradableEntityOfType(upgradeType);
		if (upgrade != null)
		{
			var rule = Upgrades.UpgradeRule(upgrade);
			
			if (upgrade.Level == 0)
			{
				return SceneService.LoadUnlock(this, rule, upgrade.Level);
			}
			
			return SceneService.LoadUpgrade(this, rule, upgrade.Level);
		}
		return null;
	}

	public void LoadWorkerShop()
	{
		SceneService.LoadWorkerShop(this);
	}
}
