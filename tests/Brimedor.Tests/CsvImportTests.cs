/*
 * Tests the CSV import in two ways. The first parses a single in-memory sheet and checks how a key
 * that is not in its top table reads. The second builds a throwaway Assets tree in the temp folder
 * and seeds it with one-entry rule files and a spell template. It copies the test's CSV sheets
 * into that tree, runs the Player's import mode, and then checks the results twice: through the
 * live Rules tables, and by loading the saved rule files back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Brimedor.CSV;
using TrollsModel.Rules;
using UnityEngine;
using Xunit;

namespace Brimedor.Tests
{
	/// <summary>
	/// Tests in the same xUnit collection never run in parallel, which matters here because the
	/// engine's data path and loaded bundles are static.
	/// </summary>
	[Collection("Engine")]
	public class CsvImportTests
	{
		/// <summary>
		/// CallerFilePath fills in this source file's compile-time path, so the Data/Csv folder is
		/// found next to the test source whatever the working directory is.
		/// </summary>
		static string DataFolder([CallerFilePath] string file = "")
		{
			return Path.Combine(Path.GetDirectoryName(file), "Data", "Csv");
		}

		static void Save(string folder, string name, object rules)
		{
			// The folder argument already ends with a slash, so the name is appended directly,
			// giving "<folder><name>.bytes" written with the protobuf serializer.
			using (var stream = File.Create(folder + name + ".bytes"))
				Protobufs.Serializer.Serialize(stream, rules);
		}

		/// <summary>
		/// Initialize must come before Load; the result is the rules read for the given file stem,
		/// used to check what the import saved.
		/// </summary>
		static T LoadBack<T>(string name) where T : class, IRule, new()
		{
			var loader = new RuleLoader<T>(name);
			loader.Initialize();
			loader.Load();
			return loader.Rules;
		}

		[Fact]
		public void AKeyMissingFromASheetsTopTableIsLoggedAndReadsAsNothing()
		{
			// Cells are keyed row, then column: row 0 holds the key "Duration" in column 0 and two
			// values in columns 1 and 2, so the key has 2 values.
			var rows = new SortedDictionary<int, SortedDictionary<int, string>> {
				{ 0, new SortedDictionary<int, string> { { 0, "Duration" }, { 1, "30" }, { 2, "40" } } } };
			var sheet = (CSVTable)new CSVObject("Sheet").Parse(rows);
			Assert.Equal(2, sheet.ValueCount("Duration"));

			// A key that is absent gives a count of 0, an empty sequence, and 0 from the
			// two-argument Value call instead of an exception.
			Assert.Equal(0, sheet.ValueCount("Break"));
			Assert.Empty(sheet.Values<int>("Break"));
			Assert.Equal(0, sheet.Value<int>("Break", 0));
		}

		[Fact]
		public void SpreadsheetsImportIntoRulesAndSaveRuleFiles()
		{
			// Kept so the finally block can restore it for later tests in the collection.
			string dataPath = EngineHost.DataPath;
			// A new Guid in "N" form gives a unique folder; its parent of "Assets" is the folder
			// removed at the end.
			string assets = Path.GetTempPath() + Guid.NewGuid().ToString("N") + "/Assets";
			string rules = assets + "/Resources/Rules/";
			try
			{
				Directory.CreateDirectory(rules);
				Directory.CreateDirectory(assets + "/Rules/Spreadsheets");
				Directory.CreateDirectory(assets + "/Rules/Templates");
				// Each rule file starts with a single entry before the sheets are imported into
				// it.
				Save(rules, "UnitRules", new RuleDictionary<UnitRule> { { "Default", new UnitRule() } });
				Save(rules, "PowerCurveRules", new RuleDictionary<PowerCurveRule> { { "Default", new PowerCurveRule() } });
				Save(rules, "LevelRules", new LevelRuleDictionary { { "Default", new LevelRule { GroupName = "Default" } } });
				Save(rules, "CampaignRules", new RuleDictionary<CampaignRule> { { "Default", new CampaignRule() } });
				Save(rules, "UpgradeRules", new RuleDictionary<UpgradeRule> { { "DragonDen", new UpgradeRule() } });
				Save(rules, "SpellRules", new RuleDictionary<SpellRule> { { "Default", new SpellRule() } });
				File.Copy(Path.Combine(DataFolder(), "SpellRulesTemplate.json"), assets + "/Rules/Templates/SpellRulesTemplate.json");
				// A boot earlier in this process left its downloaded "rules" bundle, which RuleLoader reads first.
				Loading.AssetBundles.Clear();

				var sheets = new List<string>();
				foreach (string csv in Directory.GetFiles(DataFolder(), "*.csv"))
				{
					string path = assets + "/Rules/Spreadsheets/" + Path.GetFileName(csv);
					File.Copy(csv, path);
					sheets.Add(path);
				}
				// The import mode of the Player: a sheet outside the spreadsheet folder is refused, a missing one fails.
				Assert.Equal(1, Player.Program.ImportCsv(assets, new[] { Path.Combine(DataFolder(), "UpgradeRules.csv") }));
				// Every copied sheet lies inside the spreadsheet folder, so the whole batch
				// imports and the call returns 0.
				Assert.Equal(0, Player.Program.ImportCsv(assets, sheets.ToArray()));
				Assert.Equal(1, Player.Program.ImportCsv(assets, new[] { assets + "/Rules/Spreadsheets/BuffRules.csv" }));
				// Points the engine at the temporary tree before the rule lookups below.
				EngineHost.DataPath = assets;

				PowerCurveRule curve = Rules.PowerCurves["Easy"];
				Assert.Equal(new List<int> { 30, 40 }, curve.Durations);
				Assert.Equal(new List<bool> { true, false }, curve.Waves);
				Assert.Equal(5, curve.NormalEnemyWeights[0].EnemyWeights["VikingAxe"]);
				Assert.Equal(38, curve.PowerLevelBudgets.Count);
				Assert.Equal(new List<int> { 10, 20 }, curve.PowerLevelBudgets[0].Budgets[BudgetType.Normal]);
				Assert.Equal(new List<string> { "Forest_2" }, Rules.Levels["Forest_1"].NextLevels);
				Assert.Equal("Forest", Rules.Levels["Forest_2"].GroupName);
				// A tile map is a level's template override even without enemies or power curves.
				Assert.Equal("Bridge", Rules.Levels["Forest_1"].TemplateOverride.TileMap);
				Assert.Equal(new List<string> { "Forest_1", "Forest_2" }, Rules.Campaigns["Forest"].Chapters[0].LevelNames);
				Assert.Equal(UpgradeType.Building, Rules.Upgrades["Barracks"].Type);
				Assert.Equal(200, Rules.Upgrades["Barracks"].Levels[1].GoldCost);
				// The comma inside this value survives the import as part of one cell.
				Assert.Equal("Fire, ball", Rules.Spells["Fireball"].Prefab);
				Assert.Equal(20, Rules.Spells["Fireball"].Levels[1].Damage);

				// The same values read back from the saved files show the import wrote them, not
				// just the live tables.
				Assert.Equal(38, LoadBack<RuleDictionary<PowerCurveRule>>("PowerCurveRules")["Easy"].PowerLevelBudgets.Count);
				Assert.Equal(new List<string> { "Forest_1" }, LoadBack<LevelRuleDictionary>("LevelRules")["Forest_2"].PrevLevels);
				Assert.Equal(1, LoadBack<RuleDictionary<CampaignRule>>("CampaignRules")["Forest"].SortOrder);
				Assert.Equal((int)UpgradeId.Barracks, LoadBack<RuleDictionary<UpgradeRule>>("UpgradeRules")["Barracks"].Id);
				Assert.Equal(20, LoadBack<RuleDictionary<SpellRule>>("SpellRules")["Fireball"].Levels[1].Damage);
			}
			finally
			{
				EngineHost.DataPath = dataPath;
				// Recursive delete of the Guid folder and everything the test created under it.
				Directory.Delete(Path.GetDirectoryName(assets), true);
			}
		}
	}
}
