/*
 * Loads the shipped rule sets and a save game from the game's data path through the engine host.
 * It checks that loading writes nothing to the error console and that derived fields and saved
 * counters come back.
 */
using System;
using System.IO;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using Xunit;

namespace Brimedor.Tests
{
	public class RulesTests
	{
		[Fact]
		public void EveryRuleSetLoadsWithoutAnErrorAndIsPostProcessed()
		{
			EngineHost.Reset();
			EngineHost.DataPath = global::Player.Boot.FindDataPath();
			// Standard error is swapped for a writer during the load and restored in finally, so a
			// throwing load does not leave the console redirected.
			TextWriter console = Console.Error;
			var errors = new StringWriter();
			Console.SetError(errors);
			try
			{
				Rules.LoadAllRules();
			}
			finally
			{
				Console.SetError(console);
			}

			// Any text at all on standard error fails the test.
			Assert.Equal("", errors.ToString());
			Assert.True(Rules.IsLoaded);
			// These fields are only filled by post-processing: back-links, derived keys, one-based
			// level indices and upgrade ids.
			Assert.Contains("Forest1_1", Rules.Levels["Forest1_2"].PrevLevels);
			Assert.Equal("FOREST_LEVEL", Rules.Levels["Forest1_2"].NameLocalizationKey);
			Assert.Equal(2, Rules.Units["TrollSlingshotMulti"].Levels[1].Index);
			Assert.Equal(UpgradeId.TownHall, Rules.Upgrades["TownHall"].UpgradeId);
			Assert.Equal("Default", Rules.Army.Default.Name);
			Assert.NotNull(Rules.Settings);
		}

		[Fact]
		public void GameProgressLoadRestoresTheSavedCounters()
		{
			EngineHost.Reset();
			EngineHost.DataPath = global::Player.Boot.FindDataPath();
			var saved = new GameProgressData { Experience = 120, TotalSecondsPlayed = 300 };
			saved.VikingKillCounts["VikingWarrior"] = 7;
			saved.LevelsUnlocked.Add("Forest1_2");

			var progress = new GameObject("GameProgress").AddComponent<GameProgress>();
			// The save goes in as the base64 of its protobuf form, which is how Load takes it.
			progress.Load(Protobufs.ToBase64String(saved));

			Assert.True(GameProgress.IsLoaded);
			Assert.Equal(120, GameProgress.Experience);
			Assert.Equal(300, progress.Data.TotalSecondsPlayed);
			Assert.Equal(7, progress.Data.VikingKillCounts["VikingWarrior"]);
			Assert.Contains("Forest1_2", progress.Data.LevelsUnlocked);
		}
	}
}
