/*
 * Loads one upgrade spreadsheet into an UpgradeRule stored in Rules.Upgrades under the entry's
 * name. UpdateUpgradeRules needs a "Levels" column in the "Data" table. It calls GetLevelRules to
 * build one level rule per value in that column, reading costs from "Data", requirements from
 * "Requires" and the free speed-up flag from "Tutorial". It then copies the optional entry-wide
 * values.
 */
namespace Brimedor.CSV.CSVLoaders
{
    using System;
    using System.Collections.Generic;

    using TrollsModel.Rules;

    using UnityEngine;

    public class CSVUpgradeLoader : CSVGenericLoader
    {
        public CSVUpgradeLoader()
        {
        }


    protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
    {
        if (!UpdateUpgradeRules(table, name))
        {
            return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.Failed, name);
        }
        return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedIntoRules, CSVKeys.UpgradeRules);
    }

    private bool UpdateUpgradeRules(ICSVTable csv, string name)
        {
            if (Rules.Upgrades == null)
            {
                Log.Error("CSV", ErrorCode.Null, "Upgrades Rules are null. Cancelling csv import...");
                return false;
            }

            var upgradeRule = new UpgradeRule();
            upgradeRule.Levels = new List<UpgradeLevelRule>();

            upgradeRule.Name = csv.Name;
            var table = csv.Table("Data");
            var requires = csv.Table("Requires");
            var tutorial = csv.Table("Tutorial");

            // Without the Levels column the method fails before anything is stored.
            if (table.Contains("Levels"))
            {
                GetLevelRules(upgradeRule, table, requires, tutorial, "Levels");
               
            }
            else
            {
                Log.Error("CSV", ErrorCode.Null, "No 'Levels' column to create upgrade rule per level");
                return false;
            }

           // Each entry-wide value is optional; an absent key leaves the UpgradeRule default.
           if (csv.Contains("AutoLevel"))
            {           
                upgradeRule.AutoLevel = csv.Value<bool>("AutoLevel");
            }

            if (csv.Contains("StartingLevel"))
            {
                upgradeRule.StartingLevel = csv.Value<int>("StartingLevel");
            }

            if (csv.Contains("Type"))
            {
                upgradeRule.Type = (UpgradeType)csv.ValuesAs("Type",typeof(UpgradeType));
            }

            if (csv.Contains("Entity"))
            {
                upgradeRule.UpgradedEntityName = csv.Value<string>("Entity");
            }

            if (csv.Contains("ComingSoon"))
            {
                upgradeRule.ComingSoon = csv.Value<bool>("ComingSoon");
            }

            // Stored only after every field is set, under the same name as upgradeRule.Name.
            Rules.Upgrades.AddOrUpdate(csv.Name, upgradeRule);

            return true;
        }

        /// <summary>
        /// The count comes from the scale column of data, and row i of requires and tutorial is
        /// read for level i. Those tables therefore need at least as many rows wherever their
        /// columns exist. An absent column leaves that field at its default for every level.
        /// </summary>
        private void GetLevelRules(UpgradeRule rule, ICSVTable data, ICSVTable requires, ICSVTable tutorial, string scale)
        {
            int count = data.ValueCount(scale);

            for (int i = 0; i < count; i++)
            {
                UpgradeLevelRule levelRule = new UpgradeLevelRule();

                if (data.Contains("GoldCost"))
                {
                    levelRule.GoldCost = data.Value<int>("GoldCost", i);
                }

                if (data.Contains("Seconds"))
                {
                    levelRule.UpgradeTime = data.Value<int>("Seconds", i);
                }

                if (data.Contains("GemCost"))
                {
                    levelRule.GemCost = data.Value<int>("GemCost", i);
                }

                if (requires.Contains("Upgrade"))
                {
                    levelRule.RequiresUpgrade = requires.Value<string>("Upgrade",i);
                }

                if (requires.Contains("Level"))
                {
                    levelRule.RequiresLevel = requires.Value<int>("Level",i);
                }

                if (tutorial.Contains("SpeedUp"))
                {
                    levelRule.FreeSpeedup = tutorial.Value<bool>("SpeedUp", i);
                }

                rule.Levels.Add(levelRule);
            }
        }
    }
}
