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
	}
}
