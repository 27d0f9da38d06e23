/*
 * Works out what taking the next level of an upgrade would add and turns that into display text.
 * FindBonusForUpgrade resolves the upgrade, gets a level rule from
 * Upgrades.FindNextUpgradeLevelRule and copies the upgrades that rule provides. For building
 * upgrades it also adds the positive differences between two building level rules, and ToString
 * prints one line per non-zero gain. RequiredUpgrade pairs an Upgrade with a level, and an
 * extension finds an upgrade in a list by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;

public class ProvidedUpgrade
{
    public ProvidedUpgrade()
    {
    }

    public string UpgradeName { get; set; }

    public int Level { get; set; }
}

public class CurrencyCount
{
    public CurrencyCount()
    {
    }

    public Currency Type { get; set; }

    public int Count { get; set; }
}

public class UpgradeBonus
{
    UpgradeBonus()
    {
        ProvidesUpgrades = new List<ProvidedUpgrade>();
        StorageIncrease = new List<CurrencyCount>();
    }

    UpgradeBonus(Dictionary<string, int> providedUpgrades)
    {
        // A null dictionary yields an empty list; otherwise entries are copied in the dictionary's
        // enumeration order.
        ProvidesUpgrades = new List<ProvidedUpgrade>(providedUpgrades != null ? providedUpgrades.Count : 0);
        if (providedUpgrades != null)
        {
            foreach (KeyValuePair<string, int> pair in providedUpgrades)
            {
                ProvidesUpgrades.Add(new ProvidedUpgrade { UpgradeName = pair.Key, Level = pair.Value });
            }
        }
        StorageIncrease = new List<CurrencyCount>();
    }

    /// <summary>
    /// One shared instance is returned for every no-bonus case, so adding to its lists would change
    /// what all of those callers see.
    /// </summary>
    static readonly UpgradeBonus Empty = new UpgradeBonus();
    public List<ProvidedUpgrade> ProvidesUpgrades { get; private set; }
    public Currency Currency { get; private set; }
    public int CurrencyCapacityIncrease { get; private set; }
    public float CurrencyPerSecondIncrease { get; private set; }
    public int MojoAtLevelStartIncrease { get; private set; }
    public List<CurrencyCount> StorageIncrease { get; private set; }

    public static UpgradeBonus FindBonusForUpgrade(string upgradeName)
    {
        Upgrade currentUpgrade = Upgrades.Instance.Upgrade(upgradeName);

        return FindBonusForUpgrade(currentUpgrade);
    }

    public static UpgradeBonus FindBonusForUpgrade(Upgrade upgrade)
    {
        if (upgrade == null)
        {
            return Empty;
        }

        UpgradeRule upgradeRule = Rules.Upgrades.TryGetValue(upgrade.UpgradeName);
        UpgradeLevelRule upgradeLevelRule = Upgrades.FindNextUpgradeLevelRule(upgrade);

        if (upgradeLevelRule == null)
        {
            return Empty;
        }

        UpgradeBonus bonus = new UpgradeBonus(upgradeLevelRule.ProvidesUpgrades);

        // Building upgrades get currency and storage deltas; other types keep only the provided
        // upgrades copied above.
        if (upgradeRule.Type == UpgradeType.Building)
        {
            ApplyBuildingBonuses(bonus, upgrade, upgradeRule);
        }

        if (upgradeRule.Type == UpgradeType.Unit)
        {
            ApplyUnitBonuses(bonus, upgrade, upgradeRule);
        }

        return bonus;
    }

    static void ApplyBuildingBonuses(UpgradeBonus bonus, Upgrade currentUpgrade, UpgradeRule upgradeRule)
    {
        // A missing current level rule is replaced with a default-constructed one, so each
        // comparison below runs against that rule's default values.
        BuildingLevelRule current = BuildingService.LevelRule(currentUpgrade) ?? new BuildingLevelRule();

        BuildingLevelRule next = BuildingService.LevelRule(upgradeRule.UpgradedEntityName, currentUpgrade.Level);
        if (next == null)
        {
            return;
        }

        // Only increases are recorded: capacity 100 now and 150 next gives +50, while a drop
        // leaves the field at 0. Both currency branches take next.Currency.
        if (next.CurrencyCapacity > current.CurrencyCapacity)
        {
            bonus.Currency = next.Currency;
            bonus.CurrencyCapacityIncrease = next.CurrencyCapacity - current.CurrencyCapacity;
        }

        if (next.CurrencyPerSecond > current.CurrencyPerSecond)
        {
            bonus.Currency = next.Currency;
            bonus.CurrencyPerSecondIncrease = next.CurrencyPerSecond - current.CurrencyPerSecond;
        }

        if (next.MojoAtLevelStart > current.MojoAtLevelStart)
        {
            bonus.MojoAtLevelStartIncrease = next.MojoAtLevelStart - current.MojoAtLevelStart;
        }

        // Storage gains are listed per currency only when both levels have storage data. A
        // currency whose next amount does not exceed the current one adds no entry.
        if (current.Storage != null && next.Storage != null && next.Storage.Count > 0)
        {
            foreach (var pair in next.Storage)
            {
                int currentStorage = current.Storage.TryGetValue(pair.Key);
                if (pair.Value > currentStorage)
                {
                    bonus.StorageIncrease.Add(new CurrencyCount
                    {
                        Type = pair.Key,
                        Count = pair.Value - currentStorage
                    });
                }
            }
        }
    }

    static void ApplyUnitBonuses(UpgradeBonus bonus, Upgrade currentUpgrade, UpgradeRule upgradeRule)
    {
        UnitLevelRule current = UnitService.LevelRule(upgradeRule.UpgradedEntityName, currentUpgrade.Level);
        if (current == null)
        {
            return;
        }

        UnitLevelRule next = UnitService.LevelRule(upgradeRule.UpgradedEntityName, currentUpgrade.Level + 1);
        if (next == null)
        {
            return;
        }
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        if (ProvidesUpgrades != null)
        {
            for (int i = 0; i < ProvidesUpgrades.Count; i++)
            {
                ProvidedUpgrade providedUpgrade = ProvidesUpgrades[i];
                builder.Append(providedUpgrade.UpgradeName).Append(" Level ").Append(providedUpgrade.Level).AppendLine(string.Empty);
            }
        }

        if (CurrencyPerSecondIncrease > 0)
        {
            int perHour = Mathf.RoundToInt(CurrencyPerSecondIncrease * 3600);
            // Small rates are shown per day. For example, 0.0002 per second rounds to 1 per hour,
            // so it is shown as 17 per day instead, while 0.01 per second shows as 36 per hour.
            if (perHour <= 1)
            {
                int perDay = Mathf.RoundToInt(CurrencyPerSecondIncrease * 3600 * 24);
                builder.Append("+").Append(perDay).Append(" ").Append(Currency).AppendLine(" Per Day");
            }
            else
            {
                builder.Append("+").Append(perHour).Append(" ").Append(Currency).AppendLine(" Per Hour");
            }
        }

        if (CurrencyCapacityIncrease > 0)
        {
            builder.Append("+").Append(CurrencyCapacityIncrease).Append(" ").Append(Currency).AppendLine(" Capacity");
        }

        if (MojoAtLevelStartIncrease > 0)
        {
            builder.Append("+").Append(MojoAtLevelStartIncrease).AppendLine(" Mojo at Level Start");
        }

        if (StorageIncrease.Count > 0)
        {
            for (int i = 0; i < StorageIncrease.Count; i++)
            {
                CurrencyCount currencyCount = StorageIncrease[i];
                // Enum.GetName gives the currency's declared name, or null if the value has no
                // name.
                builder.Append("+").Append(System.Enum.GetName(typeof(Currency), currencyCount.Type)).Append(" ").Append(currencyCount.Count).AppendLine(" Storage");
            }
        }
        return builder.ToString();
    }
}

public class RequiredUpgrade
{
    public RequiredUpgrade()
    {
    }

    public Upgrade Upgrade { get; set; }

    public int Level { get; set; }
}

public static class UpgradeCollectionExtension
{
    /// <summary>
    /// Runs a linear search and returns the first entry whose UpgradeName equals name by ordinal
    /// comparison. Null entries and entries with null names are skipped, a null name matches
    /// nothing, and the list itself must not be null.
    /// </summary>
    public static Upgrade TryGetValue(this List<Upgrade> collection, string name)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            Upgrade current = collection[i];

            if (current != null && current.UpgradeName != null && current.UpgradeName.Equals(name))
            {
                return current;
            }
        }

        return null;
    }
}
