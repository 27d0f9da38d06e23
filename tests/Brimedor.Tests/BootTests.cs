/*
 * Boots the whole Player against a local game server and checks the state it settles in. Each test
 * calls EngineHost.Reset first, then Player.Boot.Start, which returns the started server, and then
 * Player.Boot.Run with a condition on the game's state. The second path given to Start is new
 * under the temp folder each time, so runs never share it.
 */
using System;
using System.IO;
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brimedor.Tests
{
	public class BootTests
	{
		[Fact]
		public void BootLogsInAndEntersTheVillage()
		{
			EngineHost.Reset();
			GameServer.Server server = global::Player.Boot.Start(global::Player.Boot.FindDataPath(), Path.Combine(Path.GetTempPath(), "BrimedorBootTest-" + Guid.NewGuid()));
			try
			{
				global::Player.Boot.Run(30, () => !Loading.IsLoading && SceneManager.GetSceneByName("Village").isLoaded);
				global::Player.Boot.Run(1, () => false);
			}
			finally
			{
				server.Stop();
			}

			Assert.True(Rules.IsLoaded);
			Assert.True(LoginServer.LoggedIn);
			Assert.NotNull(LoginServer.Instance.Account);
			Assert.True(GameProgress.IsLoaded);
			Assert.False(Loading.IsLoading);
			Assert.Equal("Village", FSMService.CurrentState("MainFSM").Name);
			GameScene village = SceneService.FindScene("Assets/Scenes/Village.unity");
			Assert.NotNull(village.GameObject);
			Assert.Same(FSMService.FSMByName("MainFSM"), village.SceneState.State.FSM);
			GameObject scripts = GameObject.Find("StartupScripts(Clone)");
			Assert.NotNull(scripts);
			foreach (MonoBehaviour service in scripts.GetComponents<MonoBehaviour>())
				if (service is IService)
					Assert.True((bool)service.GetType().GetProperty("Initialized").GetValue(service), service.GetType().Name);
		}

		[Fact]
		public void AStartWhoseServerCannotBeReachedStaysAtLoading()
		{
			EngineHost.Reset();
			global::Player.Boot.Start(global::Player.Boot.FindDataPath(), Path.Combine(Path.GetTempPath(), "BrimedorBootTest-" + Guid.NewGuid())).Stop();
			TextWriter console = Console.Error;
			var errors = new StringWriter();
			// The captured log lets Run wait for the LoginPlayer error and the asserts read it
			// all; the finally restores the old writer even if Run throws.
			Console.SetError(errors);
			try
			{
				global::Player.Boot.Run(30, () => errors.ToString().Contains("LoginPlayer"));
				global::Player.Boot.Run(1, () => false);
			}
			finally
			{
				Console.SetError(console);
			}
			Assert.True(Loading.IsLoading);
			Assert.DoesNotContain("Exception", errors.ToString());
		}

		[Fact]
		public void RulesAreReadFromTheRulesBundleThatTheServerServesOrElseFromResources()
		{
			string dataPath = global::Player.Boot.FindDataPath(), folder = Path.Combine(Path.GetTempPath(), "BrimedorBundleTest-" + Guid.NewGuid());
			string json = Path.Combine(folder, "json"), served = Path.Combine(folder, "served");
			Directory.CreateDirectory(json);
			Directory.CreateDirectory(served);
			foreach (string file in Directory.GetFiles(Path.Combine(dataPath, "Rules", "JsonSource")))
				File.Copy(file, Path.Combine(json, Path.GetFileName(file)));
			// Needs the exact text "MojoPerTick": 25 with one space; other formatting leaves 25
			// and the served pass fails.
			File.WriteAllText(Path.Combine(json, "GameRules.json"), File.ReadAllText(Path.Combine(json, "GameRules.json")).Replace("\"MojoPerTick\": 25", "\"MojoPerTick\": 7"));
			RuleSources.ExportAll(json, served);

			// Served with the changed rule, then missing on the server.
			foreach (string rulesBundleFolder in new[] { served, Path.Combine(folder, "missing") })
			{
				EngineHost.Reset();
				GameServer.Server server = global::Player.Boot.Start(dataPath, Path.Combine(folder, Guid.NewGuid().ToString()));
				server.RulesBundleFolder = rulesBundleFolder;
				try
				{
					global::Player.Boot.Run(30, () => !Loading.IsLoading && SceneManager.GetSceneByName("Village").isLoaded);
				}
				finally
				{
					server.Stop();
					// Clears the loaded bundles so the first pass's rules bundle is not there for
					// the second.
					Loading.AssetBundles.Clear();
				}
				Assert.False(Loading.IsLoading);
				// The folder named missing is never created, so that pass keeps the 25 of the
				// Resources copy.
				Assert.Equal(rulesBundleFolder == served ? 7 : 25, Rules.Settings.Battle.MojoPerTick);
			}
		}
	}
}
