/*
 * Turns a level spreadsheet into LevelRule entries and merges them into Rules.Levels.
 * OnCSVExportLoad calls UpdateLevelRulesFromCSV, which reads only the first table of the entry. It
 * builds one rule per value of the "Levels" column in SetupLevelRule. LinkLevels then fills each
 * rule's NextLevels, and only after that are the rules written to Rules.Levels. A row's enemy,
 * power curve and tile map cells become an optional LevelTemplateRule override. Throughout, a list
 * cell whose first value is "NULL" counts as empty.
 */
namespace Brimedor.CSV.CSVLoaders
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using CSVLoaders.PostProcess;
    using JetBrains.Annotations;
    using TrollsModel.Rules;
    using UnityEngine;


    public class CSVLevelRuleLoader : CSVGenericLoader
    {
        private const int MAX_ZERO_PREFIX = 3;

        public CSVLevelRuleLoader() {}



     /// <summary>
     /// A failed load names the entry as its only dependency; a loaded one names the rule file.
     /// </summary>
     protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
    {
        if (!UpdateLevelRulesFromCSV(table, name))
        {
            return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.Failed, name);
        }
        return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedIntoRules, "LevelRules");
    }

    /// <summary>
    /// Returns false, with Rules.Levels untouched, when the rules are missing, the entry has no
    /// tables or linking fails. A true result means every row was written to Rules.Levels under its
    /// Name.
    /// </summary>
    protected virtual bool UpdateLevelRulesFromCSV(ICSVTable csv, string name)
        {
            if (Rules.Levels == null)
            {
                Log.Error("CSV", ErrorCode.Null, "Level Rules are null. Cancelling csv import...");
                return false;
            }

            string[] tableKeys = csv.TableKeys();
            if (tableKeys.Length == 0)
            {
                Log.Error("CSV", ErrorCode.Parsing, "There were no tables in the csv entry: " + name );
                return false;
            }

            // Any further tables in the entry are ignored. The row count is the number of values
            // in the "Levels" column.
            string tableName = tableKeys[0];
            var levelTable = csv.Table(tableName);

            int tableLength = levelTable.ValueCount("Levels");
            List<LevelRule> tempLevels = new List<LevelRule>();

            // All rules are built before any linking, because a row may unlock a row further down,
            // and that row must already be in tempLevels.
            SetupLevelRule(csv, levelTable, tempLevels, tableLength);


            // set level links
            if (!LinkLevels(csv, levelTable, tempLevels, tableLength))
            {
                return false;
            }



            // now merge into the current dictionary
            for (int i = 0; i < tableLength; i++)
            {
                // Reached only after linking succeeded, so a malformed sheet adds nothing to
                // Rules.Levels.
                Rules.Levels.AddOrUpdate(tempLevels[i].Name, tempLevels[i]);
            }

            return true;
        }

        /// <summary>
        /// Every name in the "Enemies" cell gets weight 1 in a single EnemyWeightRule. When the
        /// cell is empty or starts with "NULL", the rule is not added and the result is false. A
        /// name listed twice makes Dictionary.Add throw.
        /// </summary>
        protected virtual bool TryGetEnemies(int levelIndex, ICSVTable table, out List<EnemyWeightRule> specialEnemyWeights)
        {
            specialEnemyWeights = new List<EnemyWeightRule>();
            bool hasEnemies = false;
            var enemies = GetCleanStrArray( "Enemies", table, levelIndex );

            if (enemies.Count > 0)
            {
                var enemyWeightRule = new EnemyWeightRule();
                specialEnemyWeights.Add(enemyWeightRule);
                enemyWeightRule.EnemyWeights = new Dictionary<string, int>();
                for (int i = 0; i < enemies.Count; i++)
                {
                    enemyWeightRule.EnemyWeights.Add(enemies[i],1);
                    hasEnemies = true;
                }
            }

            return hasEnemies;
        }

        /// <summary>
        /// Returns true when enemies, power curves or a tile map are set.
        /// </summary>
        protected virtual bool HasSetupTemplateOverride(LevelRule level, int levelIndex, ICSVTable table, out LevelTemplateRule templateOverride)
        {
            bool hasOverride = false;
            templateOverride = new LevelTemplateRule();
            templateOverride.Name = "Override";

            List<TrollsModel.Rules.EnemyWeightRule> specialEnemyWeights;
            if (TryGetEnemies(levelIndex,table,out specialEnemyWeights))
            {
                templateOverride.SpecialEnemyWeights = specialEnemyWeights;
                hasOverride = true;
            }

            var powerCurves = GetCleanStrArray( "PowerCurves", table, levelIndex );
            if ( powerCurves.Count > 0 )
            {
                templateOverride.PowerCurves = powerCurves;
                hasOverride = true;
            }

            string tileMap = table.Value<string>("TileMap", levelIndex);
            // An empty cell and the literal "NULL" both mean no tile map.
            if (!string.IsNullOrEmpty(tileMap) && tileMap != "NULL")
            {
                templateOverride.TileMap = tileMap;
                hasOverride = true;
            }

            return hasOverride;
        }

        /// <summary>
        /// Appends one LevelRule per row from 0 to csvTableLength-1, so list index equals row
        /// index, which LinkLevels relies on. GroupName comes from the entry's name and Type is
        /// parsed from the table's name, so both are the same for every row. NextLevels starts
        /// empty here.
        /// </summary>
        protected virtual void SetupLevelRule(ICSVTable csv, ICSVTable table, List<LevelRule> levels, int csvTableLength)
        {
            for (int i = 0; i < csvTableLength; i++)
            {
                LevelRule thisLevel = new LevelRule();
                levels.Add(thisLevel);

                thisLevel.Name = table.Value<string>("Name", i);
                thisLevel.Type = (LevelType) CSVUtilities.TryParseEnum(typeof(LevelType),table.Name);
                thisLevel.AlwaysUnlocked = table.Value<bool>("AlwaysUnlocked", i);
                thisLevel.PowerLevel = table.Value<int>("PowerLevel", i);
                thisLevel.Templates = GetCleanStrArray( "Templates", table, i );
                thisLevel.GroupName = csv.Name;
                thisLevel.ContentType = table.Value<LevelContentType>("Type", i);
                thisLevel.AnalyticsId = table.Value<int>("AnalyticsId", i);
                thisLevel.Tutorial = table.Value<bool>( "Tutorial", i );
                UnityEngine.Debug.Log(thisLevel.Name + " - " + RestTools.ToJson(thisLevel) );

                thisLevel.NextLevels = new List<string>();

                LevelTemplateRule templateOverride = new LevelTemplateRule();
                if (HasSetupTemplateOverride(thisLevel, i, table, out templateOverride))
                {
                    thisLevel.TemplateOverride = templateOverride;
                }
            }
        }

        /// <summary>
        /// Replaces each level's NextLevels with the names of the rows it unlocks. Each id in
        /// "UnlocksLevels" is reduced by one, so id 3 gives index 2 and the third row's name. A
        /// reduced id outside 1..levels.Count-1 is dropped without a message. A missing column, or
        /// a cell that fails to read as ints, returns false.
        /// </summary>
        protected virtual bool LinkLevels(ICSVTable csv, ICSVTable table, List<LevelRule> levels, int csvTableLength)
        {
            for (int i = 0; i < csvTableLength; i++)
            {
                LevelRule thisLevel = levels[i];

                var unlocks = new List<string>();

                // With zero rows this check never runs, so an empty table links successfully.
                if (!table.Contains("UnlocksLevels"))
                {
                    Log.Error("CSV", ErrorCode.Null, "CSV does not contain 'UnlocksLevels' column");
                    return false;
                }
                
                    try
                    {
                        List<int> nextLevels = table.Values<int>("UnlocksLevels", i);
                        foreach (int levelId in nextLevels)
                        {
                            int nextLevelId = levelId - 1;
                            if (nextLevelId >= 1 && nextLevelId < levels.Count)
                            {
                                var nextSubLevel = levels[nextLevelId];
                                unlocks.Add(nextSubLevel.Name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("CSV", ErrorCode.Null, "Could not link levels together in Levels table: '" +
                            table.Name + "', CSV: '" + csv.Name +
                            "'. Level references malformed at level: " + (i + 1) + "\n\n" + ex.Message + "\n\n" +
                            ex.StackTrace);

                        return false;
                    }

           

                // Assigned only after the whole cell was read, so a level never holds a partial
                // list.
                thisLevel.NextLevels = unlocks;
            }

            return true;
        }

        // ie. The Native 1_2 (zero indexed)
        protected virtual StringBuilder CreateSubGroupName(ICSVTable group, string groupName, int chapter)
        {
            // Returns the builder unfinished so CreateLevelName can keep appending. "G" with
            // chapter 2 gives "G_2".
            StringBuilder sb = new StringBuilder(groupName);

            sb.Append("_");
            sb.Append(chapter);

            return sb;
        }

        // ie. The Native 1_2_3
        protected virtual string CreateLevelName(ICSVTable table, string groupName, int level)
        {
            // Appends the one-based row number after the row's Chapter value: group "G" with
            // Chapter 2 at row 4 gives "G_2_5". A negative Chapter or a negative row throws
            // FormatException.
            int chapter = table.Value<int>("Chapter", level);

            if (chapter < 0)
            {
                throw new FormatException("Subgroup Index cannot be negative in group: " + groupName + " was: " + chapter);
            }

            StringBuilder sb = CreateSubGroupName(table, groupName, chapter);

            sb.Append("_");

            if (level < 0)
            {
                throw new FormatException("Level index cannot be negative in group: " + groupName + " was: " + level);
            }

            sb.Append((level + 1));

            return sb.ToString();
        }

       

        // ---------------------------------------------------
        // Private Utility
        // ---------------------------------------------------
        
        [NotNull]
        private List<string> GetCleanStrArray(string id, ICSVTable table, int atIndex)
        {
            // When the first value is "NULL" the whole list is emptied, so ["NULL", "A"] gives [].
            // Any other list, including an empty one, is returned as read.
            List<string> values = table.Values<string>(id, atIndex);

            if (values.Count > 0)
            {
                if (values[0] == "NULL")
                {
                    values.Clear();
                }
            }
            return values;
        }
    }
}
