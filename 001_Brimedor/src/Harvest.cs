/*
 * Reads and collects currency from upgrades, mostly through BuildingService.LevelRule. It sums
 * harvestable amounts, sends harvest requests to the login server, tests whether a building mines
 * or stores a currency, totals storage, estimates waiting time and formats durations. HarvestAll
 * calls HarvestUpgrade for each matching mine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;

public class Harvest : Singleton<Harvest> {
	/// <summary>
	/// A request is sent only for a positive amount; the amount returned is the one read before the
	/// request, whatever the server answers.
	/// </summary>
	public CurrencyValue HarvestUpgrade(Upgrade upgrade, Action<PlayerResponse> callback = null) {
		var harvestAmount = upgrade.HarvestAmount;
		if (harvestAmount.Value > 0) {
			LoginServer.Execute("Upgrades/Harvest", new UpgradeRequest { UpgradeId = upgrade.Id }, callback);
		}
		return harvestAmount;
	}

	/// <summary>
	/// Sums HarvestAmount over CurrentUpgrades whose currency matches, skipping nulls.
	/// </summary>
	public int CanHarvest(Currency currencyType) {
		int harvestable = 0;
		foreach (Upgrade upgrade in Upgrades.CurrentUpgrades) {
			if (upgrade == null) { continue; }
			CurrencyValue value = upgrade.HarvestAmount;
			if (value.Type == currencyType) {
				harvestable += value.Value;
			}
		}
		return harvestable;
	}

	/// <summary>
	/// Walks unlocked upgrade rules rather than CurrentUpgrades; rules without an upgrade are
	/// logged and skipped, and each matching mine sends its own request with no callback.
	/// </summary>
	public int HarvestAll(Currency type) {
		int harvested = 0;

		foreach (var upgradeRule in BuildingService.Instance.UnlockedUpgradeRules) {
			if (upgradeRule == null) { continue; }
			var upgrade = Upgrades.Instance.Upgrade(upgradeRule);
			if (upgrade == null) {
				Log.Error("BuildingService", ErrorCode.UpgradeRuleNotFound, $"Unable to find upgrade for '{upgradeRule.Name}'");
				continue;
			}
			if (IsCurrencyMine(upgrade, type)) {
				harvested += Harvest.Instance.HarvestUpgrade(upgrade).Value;
			}
		}
		return harvested;
	}

	/// <summary>
	/// Full once the harvest amount reaches capacity; buildings with no currency are never full.
	/// </summary>
	public bool IsMineFull(Upgrade upgrade) {
		var rule = BuildingService.LevelRule(upgrade);
		return rule != null && rule.Currency != Currency.None && !(upgrade.HarvestAmount.Value < rule.CurrencyCapacity);
	}

	/// <summary>
	/// factor is clamped to 0..1, so with capacity 200 and factor 0.75 the mine counts as full at
	/// 150, and any factor above 1 acts as 1.
	/// </summary>
	public bool IsMineFull(Upgrade upgrade, Currency type, float factor) {
		var rule = BuildingService.LevelRule(upgrade);
		return rule != null && rule.Currency == type && upgrade.HarvestAmount.Value >= rule.CurrencyCapacity * Mathf.Clamp01(factor);
	}

	public bool IsCurrencyMine(Upgrade upgrade) {
		if (upgrade == null) { Log.ErrorNullRef("BuildingService", "upgrade"); return false; }
		var rule = BuildingService.LevelRule(upgrade);
		return rule != null && !(rule.Currency == Currency.None);
	}

	public bool IsCurrencyMine(Upgrade upgrade, Currency currency) {
		if (upgrade == null) { Log.ErrorNullRef("BuildingService", "upgrade"); return false; }
		var rule = BuildingService.LevelRule(upgrade);
		return rule != null && rule.Currency == currency;
	}

	public bool IsCurrencyStorage(Upgrade upgrade) {
		if (upgrade == null) { Log.ErrorNullRef("BuildingService", "upgrade"); return false; }
		var rule = BuildingService.LevelRule(upgrade);
		return rule != null && rule.Storage != null && rule.Storage.Count > 0;
	}

	public bool IsCurrencyStorage(Upgrade upgrade, Currency currency) {
		if (upgrade == null) { Log.ErrorNullRef("BuildingService", "upgrade"); return false; }
		BuildingLevelRule rule = BuildingService.LevelRule(upgrade);
		return rule != null && rule.Storage != null && rule.Storage.Count > 0 && rule.Storage.Keys.Any(currencyEntry => currencyEntry == currency);
	}

	/// <summary>
	/// Mojo has no storage limit and reports int.MaxValue; other currencies sum each current
	/// building level's storage entry.
	/// </summary>
	public int Storage(Currency currency) {
		if (currency == Currency.Mojo) { return int.MaxValue; }
		return StorageAmounts(currency).FindSum();
	}

	private List<int> StorageAmounts(Currency currency) {
		var storages = BuildingService.Instance.CurrentBuildingLevelRules.Select(buildingLevelRule => buildingLevelRule.Storage).Where(storage => storage != null);
		return storages.Select(x => x.TryGetValue(currency)).ToList();
	}

	/// <summary>
	/// int divided by float gives a float: cost 100, harvestable 40, rate 0.5/s gives 60/0.5 = 120
	/// s. With a leftover and no production, the division yields positive infinity.
	/// </summary>
	public float TimeToAmount(int supplyCost, Currency currencyType) {
		int harvestable = 0;
		float perSecond = 0;
		foreach (Upgrade upgrade in Upgrades.CurrentUpgrades) {
			if (upgrade == null) { continue; }
			CurrencyValue value = upgrade.HarvestAmount;
			if (value.Type == currencyType) {
				harvestable += value.Value;
				perSecond += upgrade.CurrentCurrencyPerSecond;
			}
		}
		var amountLeftOver = supplyCost - harvestable;
		if (amountLeftOver <= 0) {
			return 0;
		}
		return amountLeftOver / perSecond;
	}

	/// <summary>
	/// Shows the two largest units and drops a zero lower unit, e.g. 90061 s is "1d 1h". Anything
	/// under a minute, zero and negatives included, shows "1m".
	/// </summary>
	public static string FormatedProgressString(int seconds) {
		int day = seconds / (60 * 60 * 24);
		int hours = (seconds / (60 * 60)) % 24;
		int minutes = (seconds / 60) % 60;
		if (day >= 1 && hours == 0) {
			return $"{day}d";
		}
		if (day >= 1) {
			return $"{day}d {hours}h";
		}
		if (hours >= 1 && minutes == 0) {
			return $"{hours}h";
		}
		if (hours >= 1) {
			return $"{hours}h {minutes}m";
		}
		if (minutes >= 1) {
			return $"{minutes}m";
		}

		return "1m";
	}
}
