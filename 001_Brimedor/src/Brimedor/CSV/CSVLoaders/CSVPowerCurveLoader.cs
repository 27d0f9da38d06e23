/*
 * Builds one PowerCurveRule from a power curve spreadsheet and stores it in Rules.PowerCurves
 * under the entry's name. UpdatePowerCurvesFromCSV reads the Curves columns and keeps only the
 * first wave flag of each run. It fills the enemy weight, special count and enemy power lists from
 * their named tables, logging and skipping any column that fails. Budget rows come from tables
 * named "_T" plus a power level. Levels between 20, 100 and 200 are interpolated in steps of 10,
 * and every level then gets a grown copy 9 levels up. CreateBudget stores them in ascending order.
 */
namespace Brimedor.CSV.CSVLoaders
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using TrollsModel.Rules;
    using UnityEngine;


    public class CSVPowerCurveLoader : CSVGenericLoader
    {

        public CSVPowerCurveLoader()
        {
        }

    protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
    {
        if (!UpdatePowerCurvesFromCSV(table, name))
        {
            return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.Failed, name);
        }
        return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedIntoRules, CSVKeys.PowerCurveRules);
    }

    /// <summary>
    /// Count is the value at row 0 of the column named after the power level, e.g. column "40".
    /// </summary>
    private EnemyDistributionRule GetEnemyDistRule(int powerLevel, ICSVTable table)
        {
            EnemyDistributionRule dist = new EnemyDistributionRule()
            {
                PowerLevel = powerLevel,
                Count = table.Value<int>(powerLevel.ToString(), 0)
            };

            return dist;
        }

        /// <summary>
        /// Reads this level's column at the row whose "Power Level" cell is "Normal".
        /// </summary>
        private EnemyPowerLevelRule GetEnemyPowerLevelRule(int powerLevel, ICSVTable table)
        {
            var colPowerLevel = powerLevel.ToString();
            EnemyPowerLevelRule rule = new EnemyPowerLevelRule
            {
                PowerLevel = powerLevel,
                EnemyPowerLevel = table.Value<int>(colPowerLevel, table.IndexOfValue<string>("Power Level","Normal")),
                BossPowerLevel = table.Value<int>(colPowerLevel, table.IndexOfValue<string>("Power Level", "Normal"))
            };

            return rule;
        }

        /// <summary>
        /// The enemyNamesKey column lists enemy names row by row, and the weightPowerLevel column
        /// gives each row's weight, so column "30" yields the weights for level 30. A "Random" row
        /// sets RandomWeight instead of adding an entry. A non-numeric column name or a repeated
        /// enemy name throws, and the caller then skips that column.
        /// </summary>
        private EnemyWeightRule GetEnemyWeightRule(string weightPowerLevel, string enemyNamesKey, ICSVTable weights)
        {
            var rule = new EnemyWeightRule();
            rule.EnemyWeights = new Dictionary<string, int>();
            rule.PowerLevel = Int32.Parse(weightPowerLevel);

            List<string> powerLevelColumn = weights.Values<string>(enemyNamesKey);
            for (int i = 0; i < powerLevelColumn.Count; i++)
            {
                var enemyName = powerLevelColumn[i];
                var weight = weights.Value<int>(weightPowerLevel, i);

                if (enemyName == "Random")
                {
                    rule.RandomWeight = weight;
                }
                else
                {
                    rule.EnemyWeights.Add( powerLevelColumn[i], weight );
                }
            }

            return rule;
        }

        private bool UpdatePowerCurvesFromCSV(ICSVTable csv, string name)
        {
            if (Rules.Units == null)
            {
                Log.Error("CSV", ErrorCode.Null, "Game Rules are null. Cancelling csv import...");
                return false;
            }    

            var powerCurveRule = new PowerCurveRule();
            powerCurveRule.Name = csv.Name;
            powerCurveRule.Durations = csv.Values<int>("Curves.Duration", -1);
            powerCurveRule.Breaks = csv.Values<int>("Curves.Break", -1);
            powerCurveRule.Waves = csv.Values<bool>("Curves.Wave", -1);
            powerCurveRule.NormalEnemyWeights = new List<EnemyWeightRule>();
            powerCurveRule.SpecialEnemyCounts = new List<EnemyDistributionRule>();
            powerCurveRule.PowerLevelBudgets = new List<PowerLevelBudgetRule>();
            powerCurveRule.EnemiesForPowerLevels = new List<EnemyPowerLevelRule>();

            // NOTE: I hardcoded the name of these because we don't 
            // have any GC allowance to 'Enum.TryParse(str)' and I didn't want
            // to write a whole setup for parsing.
            ICSVTable normals = csv.Table("NormalEnemyWeights");
            ICSVTable special = csv.Table("SpecialEnemyCount");
            ICSVTable vikings = csv.Table("VikingLevels");
            ICSVTable budgets = csv.Table("Curves");
            
            // Keeps only the first true of each run, because first holds the previous raw flag,
            // not the rewritten one. [true, true, false, true] becomes [true, false, false, true].
            bool first = false;
            for (var waveIndex = 0; waveIndex < powerCurveRule.Waves.Count; waveIndex++)
            {
                bool isWave = powerCurveRule.Waves[waveIndex];                
                powerCurveRule.Waves[waveIndex] = isWave && !first; 
                first = isWave;
            }

            // get root (levels 2 - n) enemy weights
            {
                string[] normalKeys = normals.Keys();
                // Column 0 holds the enemy names, so weight columns start at 1.
                for (int i = 1; i < normalKeys.Length; i++)
                {
                    try
                    {
                        var rule = GetEnemyWeightRule(normalKeys[i], normalKeys[0],normals);
                        powerCurveRule.NormalEnemyWeights.Add(rule);
                    }
                    catch (Exception ex)
                    {                
                        Log.Error("CSV", ErrorCode.Null, "Failed to get enemy weight rule at: " + normalKeys[i] + " in table: " + normals.Name + " in csv: " + csv.Name + " Exception was... \n" + ex.Message + "\n\n" + ex.StackTrace);
                    }
                }
            }

            {
                string[] distKeys = special.Keys();
                // Column 0 is skipped. Every other column name must parse as a power level, or
                // that column is logged and left out.
                for (int i = 1; i < distKeys.Length; i++)
                {
                    try
                    {
                        int powerLevel = Int32.Parse(distKeys[i]);
                        powerCurveRule.SpecialEnemyCounts.Add(GetEnemyDistRule(powerLevel, special));
                    }
                    catch (Exception ex)
                    {
                        Log.Error("CSV", ErrorCode.Null, "Failed to get special enemy weight rule at: " + distKeys[i] + " in table: " + special.Name + " in csv: " + csv.Name + " Exception was... \n" + ex.Message + "\n\n" + ex.StackTrace);
                    }
                }
            }

            {
                string[] vikingKeys = vikings.Keys();
                // As above, each column after the first is treated as a power level and read
                // through GetEnemyPowerLevelRule.
                for (int i = 1; i < vikingKeys.Length; i++)
                {
                    try
                    {
                        int powerLevel = Int32.Parse(vikingKeys[i]);
                        powerCurveRule.EnemiesForPowerLevels.Add(GetEnemyPowerLevelRule(powerLevel, vikings));
                    }
                    catch (Exception ex)
                    {
                        Log.Error("CSV", ErrorCode.Null, "Failed to get enemy power level rule at: " + vikingKeys[i] + " in table: " + vikings.Name + " in csv: " + csv.Name + " Exception was... \n" + ex.Message + "\n\n" + ex.StackTrace);
                    }
                }
            }

            {
                string[] tables = csv.TableKeys();
                Dictionary<int, List<int>> normalValues = new Dictionary<int, List<int>>();
                Dictionary<int, List<int>> specialValues = new Dictionary<int, List<int>>();

                var budgetGrowthPerLevel = csv.Values<float>("Curves.Growth", -1);

                // Tables _T20, _T100 and _T200 must be among these, or InterpolateBudget's lookups
                // throw out of the loader.
                for (int i = 0; i < tables.Length; i++)
                {
                    string key = tables[i];
                    // A key like "_T20" is power level 20, with its rows in "_T20.Normal" and
                    // "_T20.Special". A non-numeric suffix or a repeated level throws out of the
                    // loader.
                    if (key.StartsWith("_T"))
                    {
                        int powerLevel = Int32.Parse(key.Substring(2));
                        normalValues.Add(powerLevel, csv.Values<int>(key + ".Normal", -1));
                        specialValues.Add(powerLevel, csv.Values<int>(key + ".Special", -1));
                    }
                }

                // NOTE: Interpolate between main tables
                InterpolateBudget(normalValues, 20, 100, 10);
                InterpolateBudget(specialValues, 20, 100, 10);
                InterpolateBudget(normalValues, 100, 200, 10);
                InterpolateBudget(specialValues, 100, 200, 10);

                // NOTE: Bridge the gap
                BridgeBudget(normalValues, budgetGrowthPerLevel, 9);
                BridgeBudget(specialValues, budgetGrowthPerLevel, 9);

                // By now the levels run from 20 to 200 in steps of 10, plus 29 to 209 from
                // bridging, because bridging ran after interpolation.
                CreateBudget(powerCurveRule, normalValues, specialValues);

            }

            // Stored only here, so a throw earlier in the method leaves Rules.PowerCurves without
            // this curve.
            Rules.PowerCurves.AddOrUpdate(powerCurveRule.Name, powerCurveRule);
            
            return true;
        }

        /// <summary>
        /// Walks the levels in normalValues in ascending order. specialValues must hold the same
        /// levels, because a level missing there throws KeyNotFoundException.
        /// </summary>
        private static void CreateBudget(PowerCurveRule powerCurve, Dictionary<int, List<int>> normalValues, Dictionary<int, List<int>> specialValues)
        {
            List<int> powerLevels = new List<int>(normalValues.Keys);
            powerLevels.Sort();
            foreach (int powerLevel in powerLevels)
            {
                var entry = new PowerLevelBudgetRule();
                entry.PowerLevel = powerLevel;
                entry.Budgets = new Dictionary<BudgetType, List<int>>();
                entry.Budgets.Add(BudgetType.Normal, normalValues[powerLevel] );
                entry.Budgets.Add( BudgetType.Special, specialValues[powerLevel] );
                powerCurve.PowerLevelBudgets.Add(entry);
            }
        }

        /// <summary>
        /// For each level k, adds level k + step with each value scaled by 1 + growth and truncated
        /// to int. Level 20 [100, 40] with growth [0.5, 0.1] gives level 29 [150, 44]. A row whose
        /// length differs from growth stops the loop, but levels bridged before it are still added.
        /// New levels are collected in addRange because values cannot change while its keys are
        /// enumerated. Add throws if a new level already exists.
        /// </summary>
        private void BridgeBudget(Dictionary<int, List<int>> values, List<float> growth, int step)
        {
            var addRange = new Dictionary<int, List<int>>();
            foreach (int key in values.Keys)
            {
                List<int> row = values[key];
                int nextRow = key + step;
                if (row.Count != growth.Count)
                {
                    Log.Error("CSV", ErrorCode.Null, "Mismatch between budget and growth values @ power level " + key );
                    break;
                }

                var sb = new StringBuilder();
                var bridge = new List<int>();
                for (int i = 0; i < row.Count; i++)
                {
                    int val = (int)(row[i] * (1f + growth[i]));
                    bridge.Add(val);
                    sb.Append(val).Append(", ");
                }

                addRange.Add(nextRow, bridge);
            }

            foreach (KeyValuePair<int, List<int>> kvp in addRange)
            {                
                values.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Adds the levels from min+step up to but not including max. Each value lies linearly
        /// between the min and max rows and is truncated. With min 20, max 100 and step 10, level
        /// 30 is 1/8 of the way, so 100 and 180 give 110. Rows of different length are logged and
        /// nothing is added. A level already present in between makes Add throw.
        /// </summary>
        private void InterpolateBudget(Dictionary<int, List<int>> values, int min, int max, int step)
        {
            List<int> minValues = values[min];
            List<int> maxValues = values[max];

            if (minValues.Count != maxValues.Count)
            {
                Log.Error("CSV", ErrorCode.Null, "Mismatch between minimum and maximum values in power curve budget at power level " + min + " -> " + max );
                return;
            }

            for (int i = min + step; i < max; i += step)
            {
                List<int> entry = new List<int>();
                var sb = new StringBuilder();

                float percent = (i - min) / (float)(max - min);
                for (int j = 0; j < minValues.Count; j++)
                {
                    int minE = minValues[j];
                    int maxE = maxValues[j];

                    float newVal = minE + (maxE - minE) * percent;
                    entry.Add((int)newVal);

                    sb.Append(newVal).Append(", ");
                }

                values.Add(i, entry);                
            }
        }


    }
}
