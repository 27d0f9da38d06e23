/*
 * Answers rule lookups for building-type upgrades: it maps a player's Upgrade to its upgrade rule,
 * building rule and per-level BuildingLevelRule, logging and returning null wherever a link in
 * that chain is missing. The level lookups turn a 1-based upgrade level into an index into
 * BuildingRule.Levels; one path clamps both ends and the other returns null below level 1. Harvest
 * timing builds on these lookups to find which currency mine fills first. The village helpers load
 * the village scene and then select, and optionally collect, an upgrade through a one-shot camera
 * scroll callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor.Village;
using Brimedor.Village.UI;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;

namespace Brimedor
{
  public class BuildingService : AbstractEntityService<BuildingService, BuildingRule>
  {
    public static string GetIconName(UpgradeRule rule)
    {
      return string.Empty;
    }

    public static string GetOfferIconName(UpgradeRule rule)
    {
      return "OfferIcon_building";
    }

    /// <remarks>This function might be called from codition script.</remarks>
    private static bool BuildingLevelRuleExist(BuildingRule buildingRule)
    {
      return GetCurrentBuildingLevelRule(buildingRule.Name) != null;
    }
    
    public static bool BuildingLevelRuleExist(UpgradeRule upgradeRule)
    {
      return GetCurrentBuildingLevelRule(upgradeRule.UpgradedEntityName) != null;
    }

    private static BuildingLevelRule GetCurrentBuildingLevelRule(string buildingName)
    {
      var upgrade = Upgrades.Instance.Upgrade(buildingName);
      // Either lookup may return null; the overload called next logs and returns null in both
      // cases.
      var building = Rules.Buildings.TryGetValue(buildingName);
      return GetCurrentBuildingLevelRule(building, upgrade);
    }
    
    /// <remarks>out parameter for Lua support</remarks>
    public static bool FindNextBuildingToFill(out Upgrade upgrade, out DateTime filledTime)
    {
      upgrade = null;
      filledTime = DateTime.MaxValue;
      foreach (var currentUpgrade in Upgrades.CurrentUpgrades.Where(Harvest.Instance.IsCurrencyMine))
      {
        var currentTime = CurrencyFilledUtcTime(currentUpgrade);
        if (currentTime >= filledTime) { continue; }
        filledTime = currentTime;
        upgrade = currentUpgrade;
      }
      return filledTime < DateTime.MaxValue;
    }
    
    /// <summary>
    /// Fill time is HarvestedAt plus capacity divided by the per-second rate, so capacity 100 at 4
    /// per second fills 25 seconds after the last harvest. A missing level rule or a rate of zero
    /// or less yields MaxValue, which FindNextBuildingToFill treats as never filling.
    /// </summary>
    public static DateTime CurrencyFilledUtcTime(Upgrade upgrade)
    {
      var levelRule = LevelRule(upgrade);
      if (levelRule == null || levelRule.CurrencyPerSecond <= 0)
      {
        return DateTime.MaxValue;
      }
      var capacity = levelRule.CurrencyCapacity;
      return upgrade.HarvestedAt.AddSeconds(capacity / levelRule.CurrencyPerSecond);
    }
    
    public static BuildingLevelRule GetCurrentBuildingLevelRule(BuildingRule building, Upgrade upgrade)
    {
      if (building == null)
      {
        Log.WarnNullRef("Rules", "Building", null);
        return null;
      }
      
      if (upgrade == null)
      {
        Log.WarnNullRef("Rules", "Upgrade '" + building.Name + "' not found in upgrade rules.", null);
        return null;
      }
      
      int upgradeLevel = upgrade.Level;
      if (building.Levels == null || building.Levels.Count == 0)
      {
        Log.WarnNullRef("Rules", $"Building '{building.Name}' has no Levels in Building rules.", null);
        return null;
      }
      
      // Maps the 1-based upgrade level to a list index clamped into range. With 5 levels, level 0
      // gives index 0 and level 7 gives index 4, so any upgrade that got past the checks above
      // gets a rule.
      var buildingLevel = Mathf.Clamp(upgradeLevel - 1, 0, building.Levels.Count - 1);
      return building.Levels[buildingLevel];
    }

    private static bool IsBuilding(UpgradeRule rule)
    {
      return rule != null && rule.Type == UpgradeType.Building;
    }

    private static bool IsBuilding(Upgrade upgrade)
    {
      var upgradeRule = Rules.Upgrades.TryGetValue(upgrade.UpgradeName);
      return upgradeRule.Type == UpgradeType.Building;
    }

    /// <summary>
    /// Returns the building's rule name for building upgrades. Non-building upgrades yield null
    /// without a log, while a missing upgrade or rule is logged as an error.
    /// </summary>
    public static string BuildingName(Upgrade upgrade)
    {
      if (upgrade == null)
      {
        Log.ErrorNullRef("BuildingService", "UpgradeData");
        return null;
      }

      var upgradeRule = Upgrades.UpgradeRule(upgrade);
      if (upgradeRule == null)
      {
        Log.ErrorNullRef("BuildingService", "upgradeRule. Could not find UpgradeRule with name=" + upgrade.UpgradeName);
        return null;
      }

      if (upgradeRule.Type != UpgradeType.Building)
      {
        return null;
      }

      return upgradeRule.UpgradedEntityName;
    }
    
    public static BuildingRule GetRule (UpgradeRule upgradeRule)
    {
      var buildingName = upgradeRule.UpgradedEntityName;
      if (string.IsNullOrEmpty(buildingName))
      {
        Log.ErrorNullRef("BuildingService", "buildingname for " + upgradeRule.Name);
        return null;
      }

      return Rules.Buildings.TryGetValue(buildingName);
    }

    /// <summary>
    /// Matches on the upgrade rule's own Name, not UpgradedEntityName, with a linear scan that
    /// returns the first match or null.
    /// </summary>
    public static VillageEntityRule GetVillageEntityRule(UpgradeRule upgradeRule)
    {
      var name = upgradeRule.Name;
      if (string.IsNullOrEmpty(name))
      {
        Log.ErrorNullRef("BuildingService", "villageEntity for " + upgradeRule);
        return null;
      }

      foreach (var villageEntityRule in Rules.VillageEntities)
      {
        if (villageEntityRule.Value.Name == name)
        {
          return villageEntityRule.Value;
        }
      }

      return null;
    }

    public BuildingRule CurrentBuildingRule(string upgradeName)
    {
      var upgrade = Upgrades.Instance.Upgrade(upgradeName);
      if (upgrade == null)
      {
        Log.ErrorNullRef("BuildingService", "upgrade", this);
        return null;
      }

      var buildingName = BuildingName(upgrade);
      if (string.IsNullOrEmpty(buildingName))
      {
        Log.ErrorNullRef("BuildingService", "buildingname for " + upgradeName, this);
        return null;
      }

      return Rules.Buildings.TryGetValue(buildingName);
    }

    public static BuildingLevelRule LevelRule(string upgradeName)
    {
      return LevelRule(Upgrades.Instance.Upgrade(upgradeName));
    }

    public static BuildingLevelRule LevelRule(Upgrade upgrade)
    {
      if (upgrade == null)
      {
        Log.ErrorNullRef("BuildingService", "upgrade");
        return null;
      }

      // Non-building upgrades return null without a log; CurrentBuildingLevelRules relies on this
      // to drop them from its list.
      if (upgrade.Type != UpgradeType.Building)
        return null;

      return LevelRule(upgrade.Rule, upgrade.Level);
    }

    public static BuildingLevelRule LevelRule(UpgradeRule upgradeRule, int level)
    {
      var buildingRule = GetRule(upgradeRule);
      if (buildingRule == null)
      {
        Log.WarnNullRef("BuildingService", "buildingRule for upgradeRule: " + upgradeRule.Name + " (" 
                                                                            + upgradeRule.UpgradedEntityName + ")");
        return null;
      }
      return LevelRule(buildingRule, level);
    }

    public static BuildingLevelRule LevelRule(string buildingName, int level)
    {
      var buildingRule = Rules.Buildings.TryGetValue(buildingName);
      return LevelRule(buildingRule, level);
    }

    public static BuildingLevelRule LevelRule(BuildingRule buildingRule, int level)
    {
      if (buildingRule == null)
      {
        Log.WarnNullRef("BuildingService", "BuildingRule");
        return null;
      }
      if (buildingRule.Levels == null)
      {
        Log.WarnNullRef("BuildingService", "BuildingRule.Levels for " + buildingRule.Name);
        return null;
      }
      // Unlike GetCurrentBuildingLevelRule, this clamps only the upper end. With 3 levels, level 9
      // gives index 2 (the last rule), while level 0 gives index -1 and returns null.
      int index = level - 1;
      if (index >= buildingRule.Levels.Count)
      {
        index = buildingRule.Levels.Count - 1;
      }
      if (index < 0)
      {
        return null;
      }
      return buildingRule.Levels[index];
    }

    public int MaxBuildingLevel(string buildingName)
    {
      if (string.IsNullOrEmpty(buildingName))
      {
        return 0;
      }
      
      var ruleBuilding = Rules.Buildings.TryGetValue(buildingName);
      if (ruleBuilding == null)
      {
        return 0;
      }
      // The count is also the highest level, since level n uses Levels[n - 1].
      return ruleBuilding.Levels.Count;
    }

    public List<BuildingLevelRule> CurrentBuildingLevelRules
    {
      get
      {
        var upgrades = Upgrades.CurrentUpgrades;
       // Builds a new list on each read. The method group resolves to LevelRule(Upgrade), and the
       // nulls it returns for non-building or unresolved upgrades are filtered out.
       return upgrades.Select(LevelRule).Where(buildingLevelRule => buildingLevelRule != null).ToList();
      }
    }

    /// <summary>
    /// The mojo capacity is the sum of all mojo capacities for current village
    /// at their current levels.
    /// </summary>
    public int MojoAtLevelStart
    {
      get
      {
        return CurrentBuildingLevelRules.FindSum(rule => rule.MojoAtLevelStart);
      }
    }

    /// <summary>
    /// Loads the village scene and, once it is loaded, selects the upgrade and arms a camera
    /// callback that collects it when the camera reaches the entity.
    /// </summary>
    public static Coroutine SelectAndCollectBuilding(MonoBehaviour instance, Upgrade upgrade)
    {
      return SceneService.LoadVillage(instance, null,
        () => SelectAndCollectBuilding(upgrade));
    }

    private static void SelectAndCollectBuilding(Upgrade upgrade)
    {
      VillageCameraPanel.Instance.EntityScrolledTo = OnScrolledToCollectUpgrade;
      VillageEntityPanel.Instance.SelectUpgrade(upgrade);
    }

    private static void OnScrolledToCollectUpgrade(VillageEntity villageEntity)
    {
      Upgrades.Instance.CollectUpgrade(villageEntity.Upgrade,
        () => SceneService.LoadCollect(villageEntity, villageEntity.Upgrade, true));
      // Clears the callback so a later scroll to another entity does not trigger another collect.
      VillageCameraPanel.Instance.EntityScrolledTo = null;
    }

    public static Coroutine SelectBuilding(MonoBehaviour behaviour, Upgrade upgrade)
    {
      return SceneService.LoadVillage(behaviour, null, () => VillageEntityPanel.Instance.SelectUpgrade(upgrade));
    }

    public override IEnumerable<BuildingRule> All()
    {
      return Rules.Buildings.Values;
    }

    protected override UpgradeType Type()
    {
      return UpgradeType.Building;
    }
    
    public int TownHallLevel
    {
      get
      {
        // Zero when the player has no town hall upgrade yet.
        var townHall = Upgrades.CurrentUpgrades.FirstOrDefault(rule => rule.Id == UpgradeId.TownHall);
        return townHall != null ? townHall.Level : 0;
      }
    }
  }
}
