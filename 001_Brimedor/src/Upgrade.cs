/*
 * Live view over a stored DbUpgrade that combines its fields with the rules tables and the clock.
 * Assigning DbUpgrade caches the rule name and the level end time in UTC. Started means the
 * upgrade flag is set and that time is still ahead, and Completed means it has passed. Only when
 * neither holds does the building produce currency, computed from seconds since the last harvest
 * plus stored currency and capped at the level rule's capacity.
 */
using System;
using Brimedor;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class Upgrade : ILocalizedName, ILocalizedDesc, IUpgradeName
{
    private DbUpgrade dbUpgrade;

    public Upgrade(DbUpgrade dbUpgrade)
    {
        DbUpgrade = dbUpgrade;
    }

    public UpgradeId Id
    {
        get { return dbUpgrade._id; }
    }

    public string UpgradeName { get; private set; }
    public DateTime NextLevelEndTime { get; private set; }

    public int Level
    {
        get { return dbUpgrade.Level; }
    }

    public string NameLocalizationKey
    {
        get { return LocalizationUtil.CreateNamedRuleString(UpgradeName); }
        // Assignments are ignored; the key is always derived from UpgradeName.
        set { }
    }

    public string DescLocalizationKey
    {
        get { return LocalizationUtil.CreateDescRuleString(UpgradeName); }
        set { }
    }

    public bool Completed
    {
        get { return dbUpgrade.Started && Clock.UtcNow >= NextLevelEndTime; }
    }

    public bool Started
    {
        get { return dbUpgrade.Started && Clock.UtcNow <  NextLevelEndTime; }
    }

    public DateTime HarvestedAt
    {
        get { return dbUpgrade.HarvestedAt.ToUniversalTime(); }
    }

    public float CurrentCurrencyPerSecond
    {
        get
        {
            if (Started || Completed)
            {
                return 0;
            }

            BuildingLevelRule r = BuildingService.LevelRule(this);

            if (r == null)
            {
                return 0;
            }

            if (r.CurrencyCapacity == 0)
            {
                return 0;
            }

            // Example: rate 0.5, 100 seconds and 10 stored gives floor(50) + 10 = 60. With
            // capacity 100 the rate is reported; with capacity 60 or less the result is 0 because
            // storage is full.
            int secondsPassed = Mathf.FloorToInt((float) (Clock.UtcNow - HarvestedAt).TotalSeconds);
            int prevTickTotal = Mathf.FloorToInt(r.CurrencyPerSecond * secondsPassed) + CurrencyAmount;
            if (prevTickTotal >= r.CurrencyCapacity)
            {
                return 0;
            }

            return r.CurrencyPerSecond;
        }
    }

    public CurrencyValue HarvestAmount
    {
        get
        {
            if(Started || Completed)
            {
                return CurrencyValue.None;
            }

            BuildingLevelRule r = BuildingService.LevelRule(this);

            if (r == null)
            {
                return CurrencyValue.None;
            }

            var value = new CurrencyValue();
            value.Type = r.Currency;

            if (r.CurrencyCapacity == 0)
            {
                // With zero capacity the value keeps the rule's currency type but no amount is
                // set.
                return value;
            }

            int secondsPassed = Mathf.FloorToInt((float)(Clock.UtcNow - HarvestedAt).TotalSeconds);
            var totalAmount = Mathf.FloorToInt(secondsPassed * r.CurrencyPerSecond) + CurrencyAmount;
            // Clamping caps the amount at capacity and floors it at zero, which also covers a
            // HarvestedAt later than now that makes secondsPassed negative.
            var harvestAmount = Mathf.Clamp(totalAmount, 0, r.CurrencyCapacity);

            value.Value = harvestAmount;
            return value;
        }
    }

    public int CurrencyAmount
    {
        get {return dbUpgrade.CurrencyAmount;}
    }

    public UpgradeRule Rule 
    {
        get { return Rules.Upgrades.TryGetValue(UpgradeName); }
    }

    public UpgradeLevelRule LevelRule
    {
        get
        {
            // Level 2 reads index 1, and Level 0 and Level 1 both read index 0.
            var index = Mathf.Max(0, Level - 1);
            return Rule.Levels[index];
        }
    }

    public DbUpgrade DbUpgrade
    {
        set {
            dbUpgrade = value;
            UpgradeName = dbUpgrade._id.ToString();
            NextLevelEndTime = dbUpgrade.CollectableAt.ToUniversalTime();
        }
    }

    public override string ToString()
    {
        return RestTools.ToJson(dbUpgrade);
    }

    public UpgradeType Type 
    { 
        get { return Rule != null ? Rule.Type : 0;}
    }
}
