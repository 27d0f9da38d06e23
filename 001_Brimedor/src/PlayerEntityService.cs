/*
 * Static helpers that query upgrade rules by type flag and route each upgrade to the service for
 * its kind (unit, spell, building, ultimate) for existence, selectability, cost, level rule, icon
 * names and sort order. The listing methods filter Rules.Upgrades through AllOfType, then add the
 * unlock check from the Upgrades instance, and for Selectable the per-kind selectability check.
 * The dispatch switches compare the rule's Type exactly, so a rule with combined flags takes the
 * default branch. Ultimate rules use UltimateService for existence, selectability and random
 * picks, and SpellService for everything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using Brimedor.CSV;
using Brimedor.Storage;
using Brimedor.UI;
using TrollsModel;
using UnityEngine;
using Random = UnityEngine.Random;
using Prime31;
using TrollsModel.Rules;

// Service that provides easy access to the player villages upgrades
public static class PlayerEntityService
{
    /// <summary>
    /// Matches on any shared bit, so a flag of Unit | Spell returns both kinds. Null rules and
    /// ComingSoon rules are dropped, and a flag of 0 matches nothing.
    /// </summary>
    public static IEnumerable<UpgradeRule> AllOfType(UpgradeType flag)
    {
        return Rules.Upgrades.Values.Where(rule => rule != null && (rule.Type & flag) != 0 && !rule.ComingSoon);
    }

    /// <summary>
    /// Enumerates the whole upgrade dictionary again on every call.
    /// </summary>
    public static int Count(UpgradeType flag)
    {
        return AllOfType(flag).Count();
    }

    public static IEnumerable<UpgradeRule> Unlocked(UpgradeType flag)
    {
        return AllOfType(flag).Where(rule => Upgrades.Instance.IsUnlocked(rule));
    }

    public static int CountUnlocked(UpgradeType flag)
    {
        return Unlocked(flag).Count();
    }

    /// <summary>
    /// Narrows Unlocked to rules that the per-kind service reports as selectable. A rule whose Type
    /// combines flags reaches IsSelectable's default branch and is never included.
    /// </summary>
    public static IEnumerable<UpgradeRule> Selectable(UpgradeType flag)
    {
        return AllOfType(flag).Where(rule => Upgrades.Instance.IsUnlocked(rule) && IsSelectable(rule));
    }

    /// <summary>
    /// Checks that the entity named by UpgradedEntityName exists in the service for the rule's
    /// exact type. Combined or unknown types give false.
    /// </summary>
    public static bool ExistAsRule(UpgradeRule rule)
    {
        switch (rule.Type)
        {
            case UpgradeType.Unit:
                return UnitService.Instance.Exists(rule.UpgradedEntityName);
            case UpgradeType.Ultimate:
                return UltimateService.Instance.Exists(rule.UpgradedEntityName);
            case UpgradeType.Spell:
                return SpellService.Instance.Exists(rule.UpgradedEntityName);
            case UpgradeType.Building:
                return BuildingService.Instance.Exists(rule.UpgradedEntityName);
            default:
                return false;
        }
    }

    public static bool IsSelectable(UpgradeRule upgradeRule)
    {
        switch (upgradeRule.Type)
        {
            case UpgradeType.Unit:
                return UnitService.Instance.IsSelectable(upgradeRule);
            case UpgradeType.Spell:
                return SpellService.Instance.IsSelectable(upgradeRule);
            case UpgradeType.Building:
                return BuildingService.Instance.IsSelectable(upgradeRule);
            case UpgradeType.Ultimate:
                return UltimateService.Instance.IsSelectable(upgradeRule);
            default:
                return false;
        }
    }

    /// <summary>
    /// Looks up the rule for the upgrade and loads the scene for that rule type's location through
    /// the village camera.
    /// </summary>
    public static Coroutine SelectPlayerEntity(MonoBehaviour behaviour, Upgrade upgrade)
    {
        UpgradeRule rule = Upgrades.UpgradeRule(upgrade);
        LocationType locationType = Location(rule.Type);
        return SceneService.LoadEntityUpgrade(false, behaviour, VillageOverlay.Instance.VillageCamera, locationType, rule.Type, true);
    }

    /// <summary>
    /// Ultimate upgrades, alone or with spells, share the spell upgrade location, and any other type
    /// opens the village.
    /// </summary>
    public static LocationType Location(UpgradeType type)
    {
        // Example: Spell | Ultimate hits the combined case and gives WizardTower, while Unit |
        // Spell matches no case and gives Village.
        switch (type)
        {
            case UpgradeType.Unit:
                return LocationType.Barracks;
            case UpgradeType.Spell:
            case UpgradeType.Spell | UpgradeType.Ultimate:
                return LocationType.WizardTower;
            case UpgradeType.Building:
                return LocationType.Upgrade;
            case UpgradeType.Ultimate:
                return LocationType.WizardTower;
            default:
                return LocationType.Village;
        }
    }

    /// <summary>
    /// Only the first matching kind is gathered, checked in the order Unit, Spell, Building,
    /// Ultimate. For example, Spell | Building draws only from spells, and a type of 0 takes the
    /// Unit branch.
    /// </summary>
    public static Upgrade RandomUpgradableEntityOfType(UpgradeType upgradeType)
    {
        List<Upgrade> listToReturn = new List<Upgrade>();
        if ((upgradeType & UpgradeType.Unit) != 0 || upgradeType == 0)
        {
            listToReturn.AddRange(UnitService.Instance.UpgradeableUpgrades);
        }
        else if ((upgradeType & UpgradeType.Spell) != 0 || upgradeType == 0)
        {
            listToReturn.AddRange(SpellService.Instance.UpgradeableUpgrades);
        }
        else if ((upgradeType & UpgradeType.Building) != 0 || upgradeType == 0)
        {
            listToReturn.AddRange(BuildingService.Instance.UpgradeableUpgrades);
        }
        else if ((upgradeType & UpgradeType.Ultimate) != 0 || upgradeType == 0)
        {
            listToReturn.AddRange(UltimateService.Instance.UpgradeableUpgrades);
        }

        if (listToReturn.Count > 0)
        {
            // Upgrades that have already started are removed before the random pick.
            listToReturn.RemoveAll(data => data.Started);
            return listToReturn.Random();
        }

        // Reached only when the chosen branch supplied no upgradeable entries, or when no branch
        // matched.
        return null;
    }

    /// <summary>
    /// Returns the per-kind rule as an ISortOrder for use with SortOrder. Unknown or combined types
    /// give null, which SortOrder places last.
    /// </summary>
    public static ISortOrder SortableEntity(UpgradeRule upgradeRule)
    {
        switch (upgradeRule.Type)
        {
            case UpgradeType.Unit:
                return UnitService.GetRule(upgradeRule);
            case UpgradeType.Spell:
                return SpellService.GetRule(upgradeRule);
            case UpgradeType.Building:
                return BuildingService.GetRule(upgradeRule);
            case UpgradeType.Ultimate:
                return SpellService.GetRule(upgradeRule);
            default:
                return null;
        }
    }

    /// <summary>
    /// Only buildings have prefab levels. Other types, and building levels without a level rule,
    /// give 0.
    /// </summary>
    public static int PrefabLevel(UpgradeRule upgrade, int upgradeDataLevel)
    {
        if (upgrade.Type == UpgradeType.Building)
        {
            BuildingLevelRule buildingLevelRule = BuildingService.LevelRule(upgrade, upgradeDataLevel);
            return buildingLevelRule != null ? buildingLevelRule.PrefabLevel : 0;
        }
        return 0;
    }

    /// <summary>
    /// Comparison that puts null entries after every non-null one and otherwise sorts by ascending
    /// SortOrder. Because x is checked first, two nulls return 1.
    /// </summary>
    public static int SortOrder(ISortOrder x, ISortOrder y)
    {
        if (x == null)
        {
            return 1;
        }

        if (y == null)
        {
            return -1;
        }

        return x.SortOrder.CompareTo(y.SortOrder);
    }

    /// <summary>
    /// Buildings have no cost in this method and return 0, as do combined and unknown types.
    /// </summary>
    public static int GetCost(UpgradeRule rule)
    {
        switch (rule.Type)
        {
            case UpgradeType.Unit:
                return UnitService.GetCost(rule);
            case UpgradeType.Spell:
                return SpellService.GetCost(rule);
            case UpgradeType.Ultimate:
                return SpellService.GetCost(rule);
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the level rule from the service for the kind. Ultimate uses spell level rules, and
    /// other types give null.
    /// </summary>
    public static ILevelUpgradeRule GetLevelRule(UpgradeRule upgrade, int level)
    {
        switch (upgrade.Type)
        {
            case UpgradeType.Unit:
                return UnitService.LevelRule(upgrade, level);
            case UpgradeType.Spell:
                return SpellService.LevelRule(upgrade, level);
            case UpgradeType.Building:
                return BuildingService.LevelRule(upgrade, level);
            case UpgradeType.Ultimate:
                return SpellService.LevelRule(upgrade, level);
            default:
                return null;
        }
    }

    /// <summary>
    /// Icon name from the service for the kind. Combined or unknown types give null.
    /// </summary>
    public static string GetIconName(UpgradeRule upgrade)
    {
        switch (upgrade.Type)
        {
            case UpgradeType.Unit:
                return UnitService.GetIconName(upgrade);
            case UpgradeType.Spell:
                return SpellService.GetIconName(upgrade);
            case UpgradeType.Building:
                return BuildingService.GetIconName(upgrade);
            case UpgradeType.Ultimate:
                return SpellService.GetIconName(upgrade);
            default:
                return null;
        }
    }

	/// <summary>
	/// Same dispatch as GetIconName, but for the icon used in offers.
	/// </summary>
	public static string GetOfferIconName(UpgradeRule upgrade)
	{
		switch (upgrade.Type)
		{
			case UpgradeType.Unit:
				return UnitService.GetOfferIconName(upgrade);
			case UpgradeType.Spell:
				return SpellService.GetOfferIconName(upgrade);
			case UpgradeType.Building:
				return BuildingService.GetOfferIconName(upgrade);
			case UpgradeType.Ultimate:
				return SpellService.GetOfferIconName(upgrade);
			default:
				return null;
		}
	}
}
