/*
 * Stored state of one upgrade; Upgrade wraps it and reads its times as UTC.
 */
using System;
using TrollsModel.Rules;

public class DbUpgrade
{
    public UpgradeId _id;
    public int Level;
    public bool Started;
    public DateTime CollectableAt;
    public DateTime HarvestedAt;
    public int CurrencyAmount;
}
