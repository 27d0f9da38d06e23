/*
 * Central registry and loader for the game's Unity scenes. At startup Initilize builds one
 * GameScene per SceneState asset found under Resources/SceneStates, then resolves a field for each
 * known scene by its asset path. The public Load* entry points start a coroutine on the caller's
 * MonoBehaviour that runs the chosen scene's LoadAsync, often after storing a static Context on
 * the target panel class, and pass the optional pre and done callbacks along. Lower-level helpers
 * load scenes by path, name or build index and track progress across a batch of loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using JetBrains.Annotations;
using Brimedor.Debug;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Brimedor.StateMachine;
using Brimedor.Village;
using Brimedor.Village.Shop;
using Brimedor.Village.UI;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using UnityEngine.SceneManagement;



namespace Brimedor
{
	public static class SceneService
	{
		#region Scenes
		/// <summary>
		/// Seconds of real time LoadScene waits before each scene load when above zero; zero or
		/// less skips the wait.
		/// </summary>
		public static float DebugDelay = 0;
		/// <summary>
		/// Filled by Initilize; every method that searches it needs Initilize to have run first.
		/// </summary>
		private static List<GameScene> scenes;
		public static List<GameScene> Scenes
		{
			get { return scenes; }
		}

		/// <summary>
		/// Each field below is resolved once in Initilize by asset path and stays null if no
		/// SceneState matches that path; the entry point that uses it needs it set.
		/// </summary>
		private static GameScene debug;
		private static GameScene village;
		private static GameScene currency;
		private static GameScene settings;
		private static GameScene upgrade;
		private static GameScene info;
		private static GameScene unlock;
		private static GameScene entityUpgrade;
		private static GameScene collect;
		private static GameScene achievement;
		private static GameScene achievementCollect;
		private static GameScene campaign;
		private static GameScene armySelection;
		private static GameScene game;
		private static GameScene pause;
		private static GameScene levelVictory;
		private static GameScene levelDefeat;
		private static GameScene dialogPopup;
		private static GameScene systemPopup;
		private static GameScene bannerPopup;
		private static GameScene gemShop;
		private static GameScene goldShop;
		private static GameScene supplyShop;
		private static GameScene workerShop;
		private static GameScene villageShop;
		private static GameScene league;
		private static GameScene leagueReward;
		private static GameScene leagueSelection;
		private static GameScene push;
		private static GameScene accountName;
		private static GameScene guide;
		private static GameScene workerBusy;
		private static GameScene supplyOffer;
		private static GameScene supplyHarvest;
		private static GameScene goldOffer;
		private static GameScene goldHarvest;
		private static GameScene tutorial;
		private static GameScene accountSelection;
		private static GameScene dailyCurrency;
		#endregion

		/// <summary>
		/// Set by LoadScenes to scenes done over loadCount, e.g. 3 of 4 gives 0.75.
		/// </summary>
		public static float Progress { get; set; }
		/// <summary>
		/// Set by LoadScenes before each scene and to a fixed completion text once the batch ends.
		/// </summary>
		public static string CurrentProgressText { get; set; }

		#region Get Scene Info
		/// <summary>
		/// Full path of Unity's active scene, e.g. Assets/Scenes/Game.unity, compared verbatim by
		/// IsActiveEditorScene.
		/// </summary>
		public static string ActiveEditorScenePath
		{
			get { return SceneManager.GetActiveScene().path; }
		}
		#endregion

		/// <summary>
		/// Unity calls this automatically on load through RuntimeInitializeOnLoadMethod. It
		/// rebuilds the scene list from every SceneState asset in Resources/SceneStates before any
		/// lookup, since FindScene searches the list just built. Paths with no match are logged and
		/// leave their field null.
		/// </summary>
		[UsedImplicitly]
		[RuntimeInitializeOnLoadMethod]
		public static void Initilize()
		{
			scenes = new List<GameScene>();
			SceneState[] sceneStates = Resources.LoadAll<SceneState>("SceneStates");
			foreach (SceneState state in sceneStates)
			{
				GameScene gameScene = new GameScene(state);
				scenes.Add(gameScene);
			}

			// find Scene References
			debug = FindScene("Assets/Scenes/Debug.unity");
			village = FindScene("Assets/Scenes/Village.unity");
			currency = FindScene("Assets/Scenes/Currency.unity");
			settings = FindScene("Assets/Scenes/Settings.unity");
			upgrade = FindScene("Assets/Scenes/Upgrade.unity");
			info = FindScene("Assets/Scenes/Info.unity");
			unlock = FindScene("Assets/Scenes/Unlock.unity");
			entityUpgrade = FindScene("Assets/Scenes/EntityUpgrade.unity");
			collect = FindScene("Assets/Scenes/Collect.unity");
			achievement = FindScene("Assets/Scenes/Achievement.unity");
			achievementCollect = FindScene("Assets/Scenes/AchievementCollect.unity");
			campaign = FindScene("Assets/Scenes/Campaign.unity");
			armySelection = FindScene("Assets/Scenes/ArmySelection.unity");
			game = FindScene("Assets/Scenes/Game.unity");
			pause = FindScene("Assets/Scenes/LevelPause.unity");
			levelVictory = FindScene("Assets/Scenes/LevelVictory.unity");
			levelDefeat = FindScene("Assets/Scenes/LevelDefeat.unity");
			dialogPopup = FindScene("Assets/Scenes/DialogPopup.unity");
			systemPopup = FindScene("Assets/Scenes/SystemPopup.unity");
			bannerPopup = FindScene("Assets/Scenes/BannerPopup.unity");
			gemShop = FindScene("Assets/Scenes/GemShop.unity");
			goldShop = FindScene("Assets/Scenes/GoldShop.unity");
			supplyShop = FindScene("Assets/Scenes/SupplyShop.unity");
			workerShop = FindScene("Assets/Scenes/WorkerShop.unity");
			villageShop = FindScene("Assets/Scenes/VillageShop.unity");
			league = FindScene("Assets/Scenes/League.unity");
			leagueReward = FindScene("Assets/Scenes/LeagueReward.unity");
			leagueSelection = FindScene("Assets/Scenes/LeagueSelection.unity");
			guide = FindScene("Assets/Scenes/Guide.unity");
			workerBusy = FindScene("Assets/Scenes/WorkerBusy.unity");
			supplyOffer = FindScene("Assets/Scenes/SupplyOffer.unity");
			supplyHarvest = FindScene("Assets/Scenes/SupplyHarvest.unity");
			goldOffer = FindScene("Assets/Scenes/GoldOffer.unity");
			goldHarvest = FindScene("Assets/Scenes/GoldHarvest.unity");
			dailyCurrency = FindScene("Assets/Scenes/DailyCurrency.unity");
			tutorial = FindScene("Assets/Scenes/Tutorial.unity");
			accountSelection = FindScene("Assets/Scenes/AccountSelection.unity");
			accountName = FindScene("Assets/Scenes/AccountName.unity");
			push = FindScene("Assets/Scenes/Push.unity");
		}

		/// <summary>
		/// Exact, case-sensitive string match against the full path of the active scene.
		/// </summary>
		public static bool IsActiveEditorScene(string scene)
		{
			return ActiveEditorScenePath == scene;
		}


		/// <summary>
		/// Attaches a GameObject to the first registered scene with this path; a path that matches
		/// nothing is ignored without logging.
		/// </summary>
		public static void AddScene(string scenePath, GameObject go)
		{
			GameScene foundscene = scenes.Find(s => s.SceneState.Scene == scenePath);
			if (foundscene != null)
			{
				foundscene.GameObject = go;
			}
		}

		/// <summary>
		/// Returns the first GameScene whose SceneState path equals the argument. Null or empty
		/// input returns null silently; an unknown path logs an error and also returns null.
		/// </summary>
		public static GameScene FindScene(string scene)
		{
			if (string.IsNullOrEmpty(scene))
			{
				return null;
			}
			GameScene gameScene = scenes.Find(s => s.SceneState.Scene == scene);
			if (gameScene == null)
			{
				Log.ErrorNullRef("Scene", "Could not find scene " + scene);
			}
			return gameScene;
		}

		/// <summary>
		/// Loads the given scenes one after another, forwarding each inner yield so the outer
		/// coroutine waits on it. After each scene Progress becomes scenes done over loadCount;
		/// loadCount is taken as given rather than counted, so it should match the number of
		/// scenes.
		/// </summary>
		private static IEnumerator LoadScenes(IEnumerable<GameScene> scenesToLoad, int loadCount)
		{
			int index = 0;

			foreach (GameScene gameScene in scenesToLoad)
			{
				IEnumerator loading = LoadScene(gameScene);
				CurrentProgressText = "Loading " + gameScene.SceneState;
				while (loading.MoveNext())
				{
					yield return loading.Current;
				}
				index++;
				Progress = (float)index / loadCount;
			}

			CurrentProgressText = "AllStartupScenesLoaded";
		}


		private static readonly List<GameScene> loadedScenes = new List<GameScene>();

		/// <summary>
		/// Runs one GameScene's Load coroutine inline, forwarding every value it yields, then
		/// records the scene in loadedScenes. The stopwatch starts before any DebugDelay wait, so
		/// the time handed to Load includes that delay.
		/// </summary>
		public static IEnumerator LoadScene(GameScene gameScene)
		{
			Stopwatch watch = Stopwatch.StartNew();
			if (DebugDelay > 0)
			{
				yield return new WaitForSecondsRealTime(DebugDelay);
			}
			IEnumerator coroutine = gameScene.Load(watch);
			while (coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}

			loadedScenes.Add(gameScene);
		}


		/// <summary>
		/// Starts an additive load using the file name of the path, e.g. Assets/Scenes/Push.unity
		/// becomes Push. Returns null when the scene at that path is already loaded or the name
		/// comes out empty, so callers must allow a null operation.
		/// </summary>
		public static AsyncOperation LoadSceneAdditiveAsync(string sceneToLoad)
		{
			if (SceneManager.GetSceneByPath(sceneToLoad).isLoaded)
			{
				return null;
			}
			sceneToLoad = Path.GetFileNameWithoutExtension(sceneToLoad);
			if (string.IsNullOrEmpty(sceneToLoad))
			{
				Log.ErrorNullRef("Scene", "SceneToLoad");
				return null;
			}
			return SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
		}

		/// <summary>
		/// Same checks as LoadSceneAdditiveAsync, but loads in Unity's default single mode, which
		/// replaces the scenes currently loaded.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneToLoad)
		{
			if (SceneManager.GetSceneByPath(sceneToLoad).isLoaded)
			{
				return null;
			}
			sceneToLoad = Path.GetFileNameWithoutExtension(sceneToLoad);
			if (string.IsNullOrEmpty(sceneToLoad))
			{
				Log.ErrorNullRef("Scene", "SceneToLoad");
				return null;
			}
			return SceneManager.LoadSceneAsync(sceneToLoad);
		}

		/// <summary>
		/// Loads by build index in single mode, replacing the loaded scenes.
		/// </summary>
		public static void LoadScene(int v)
		{
			SceneManager.LoadScene(v);
		}

		#region entry points
		/// <summary>
		/// Each entry point starts LoadAsync on the caller's MonoBehaviour, so the load stops if
		/// that behaviour is destroyed or its GameObject deactivated. The second LoadAsync argument
		/// and pre and done are passed through unchanged.
		/// </summary>
		public static Coroutine LoadCurrency(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(currency.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// The tab is set inside the done callback, so it happens whenever LoadAsync invokes done
		/// rather than at this call.
		/// </summary>
		public static Coroutine LoadDebug(MonoBehaviour behaviour, DebugPopup.TabIndex tabIndex)
		{
			return behaviour.StartCoroutine(debug.LoadAsync(behaviour, null, null, () =>
			{
				DebugPopup.Instance.SelectedTab = tabIndex;
			}));
		}

		/// <summary>
		/// The guide context is stored statically before the load starts; a second call replaces
		/// it.
		/// </summary>
		public static Coroutine LoadGuide(MonoBehaviour behaviour, LocationType locationType, TrollsModel.TutorialRules.GuideRule rule, Action closeAction = null, Action pre = null, Action done = null)
		{
			Guide.Context = new Guide.GuideContext(locationType, rule, closeAction);
			return behaviour.StartCoroutine(guide.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadSettings(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(settings.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadVillage(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(village.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// Upgrade, unlock and info share LoadUpgradeEntityPanel and differ only in the target
		/// scene.
		/// </summary>
		public static Coroutine LoadUpgrade(MonoBehaviour behaviour, UpgradeRule upgradeRule, int level, Action pre = null, Action done = null)
		{
			return LoadUpgradeEntityPanel(behaviour, upgrade, upgradeRule, level, pre, done);
		}

		public static Coroutine LoadUnlock(MonoBehaviour behaviour, UpgradeRule upgradeRule, int level, Action pre = null, Action done = null)
		{
			return LoadUpgradeEntityPanel(behaviour, unlock, upgradeRule, level, pre, done);
		}

		public static Coroutine LoadInfo(MonoBehaviour behaviour, UpgradeRule upgradeRule, int level, Action pre = null, Action done = null)
		{
			return LoadUpgradeEntityPanel(behaviour, info, upgradeRule, level, pre, done);
		}

		/// <summary>
		/// The context is set on CollectPanel statically; LoadAsync itself gets null data.
		/// </summary>
		public static Coroutine LoadCollect(MonoBehaviour behaviour, Upgrade upgrade, bool entityUpgrade = false, Action pre = null, Action done = null)
		{
			CollectPanel.Context = new CollectPanelContext(upgrade, entityUpgrade);
			return behaviour.StartCoroutine(collect.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// Captures the camera at a quarter of its pixel size, e.g. 1920x1080 becomes 480x270 with
		/// integer division, blurs it, and bundles that texture with the filter arguments into the
		/// context given to LoadAsync.
		/// </summary>
		public static Coroutine LoadEntityUpgrade(bool army, MonoBehaviour behaviour, Camera camera, LocationType location, UpgradeType type, bool showAll = false, UpgradeRule rule = null, bool scrollInsta = false, Action<UpgradeEntry> scrollDone = null, Action pre = null, Action done = null)
		{
			RenderTexture screen = Singleton<DownscaleAndBlur>.Instance.CaptureAndBlur(camera, camera.pixelWidth / 4, camera.pixelHeight / 4, "UI");
			EntityUpgradePanel.EntityUpgradePanelContext context = new EntityUpgradePanel.EntityUpgradePanelContext(army, screen, location, type, showAll, rule, scrollInsta, scrollDone);
			return behaviour.StartCoroutine(entityUpgrade.LoadAsync(behaviour, context, pre, done));
		}

		/// <summary>
		/// Same quarter-size blurred capture as LoadEntityUpgrade, but the texture itself is the
		/// LoadAsync data.
		/// </summary>
		public static Coroutine LoadAchievements(MonoBehaviour behaviour, Camera camera, Action pre = null, Action done = null)
		{
			RenderTexture screen = Singleton<DownscaleAndBlur>.Instance.CaptureAndBlur(camera, camera.pixelWidth / 4, camera.pixelHeight / 4, "UI");
			return behaviour.StartCoroutine(achievement.LoadAsync(behaviour, screen, pre, done));
		}

		/// <summary>
		/// Wraps rule and level in an UpgradeEntity that becomes the data for whichever scene is
		/// passed in.
		/// </summary>
		private static Coroutine LoadUpgradeEntityPanel(MonoBehaviour behaviour, GameScene scene, UpgradeRule upgradeRule, int level, Action pre = null, Action done = null)
		{
			UpgradeEntity context = new UpgradeEntity
			{
				UpgradeRule = upgradeRule,
				Level = level
			};
			return behaviour.StartCoroutine(scene.LoadAsync(behaviour, context, pre, done));
		}

		public static Coroutine LoadPause(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(pause.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// Stars and trolls lost go into a static context before the panel scene loads.
		/// </summary>
		public static Coroutine LoadVictoryPanel(MonoBehaviour behaviour, int stars, int trollsLost, Action pre = null, Action done = null)
		{
			LevelVictoryPanel.Context = new LevelVictoryPanel.VictoryContext
			{
				Stars = stars,
				TrollsLost = trollsLost
			};
			return behaviour.StartCoroutine(levelVictory.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// A fresh DefeatContext replaces any earlier one on each call.
		/// </summary>
		public static Coroutine LoadDefeatPanel(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			LevelDefeatPanel.Context = new DefeatContext();
			return behaviour.StartCoroutine(levelDefeat.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// Returns null without loading while BannerPopup reports it is open, so callers must
		/// accept a null Coroutine. The string is both part of the static context and the LoadAsync
		/// data; parameters travel only in the static context.
		/// </summary>
		public static Coroutine LoadBannerPopup(MonoBehaviour behaviour, string context, Action pre = null, Action done = null, params object[] parameters)
		{
			if (BannerPopup.IsOpened)
			{
				return null;
			}
			BannerPopup.Context = new BannerPopup.BannerContext(context, parameters);
			return behaviour.StartCoroutine(bannerPopup.LoadAsync(behaviour, context, pre, done));
		}

		/// <summary>
		/// Dialog and system popups receive the same context twice: statically on the panel class
		/// and as LoadAsync data.
		/// </summary>
		public static Coroutine LoadDialogPopup(MonoBehaviour behaviour, DialogPopup.DialogPopupContext context, Action pre = null, Action done = null)
		{
			DialogPopup.Context = context;
			return behaviour.StartCoroutine(dialogPopup.LoadAsync(behaviour, context, pre, done));
		}

		public static Coroutine LoadSystemPopup(MonoBehaviour behaviour, SystemPopup.SystemPopupContext context, Action pre = null, Action done = null)
		{
			SystemPopup.Context = context;
			return behaviour.StartCoroutine(systemPopup.LoadAsync(behaviour, context, pre, done));
		}


		/// <summary>
		/// MinimumValue stays 0 when the caller asks for no minimum.
		/// </summary>
		public static Coroutine LoadGemShop(MonoBehaviour behaviour, int minimumValue = 0, Action pre = null, Action done = null)
		{
			GemShopPanel.Context = new GemShopContext
			{
				MinimumValue = minimumValue
			};
			return behaviour.StartCoroutine(gemShop.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadLeague(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(league.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadLeagueReward(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(leagueReward.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// The gold shop takes the quarter-size blurred capture as its LoadAsync data.
		/// </summary>
		public static Coroutine LoadGoldShop(MonoBehaviour behaviour, Camera camera, Action pre = null, Action done = null)
		{
			RenderTexture screen = Singleton<DownscaleAndBlur>.Instance.CaptureAndBlur(camera, camera.pixelWidth / 4, camera.pixelHeight / 4, "UI");
			return behaviour.StartCoroutine(goldShop.LoadAsync(behaviour, screen, pre, done));
		}

		public static Coroutine LoadSupplyShop(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(supplyShop.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadWorkerShop(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(workerShop.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// The offer itself is stored as the VillageShopPanel context.
		/// </summary>
		public static Coroutine LoadVillageShop(MonoBehaviour behaviour, Offer offer, Action pre = null, Action done = null)
		{
			VillageShopPanel.Context = offer;
			return behaviour.StartCoroutine(villageShop.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// A null level leaves the Stage's current generated level in place; a non-null one is
		/// handed to Stage before the scene load starts.
		/// </summary>
		public static Coroutine LoadArmySelection(MonoBehaviour behaviour, GeneratedLevel generated, Action pre = null, Action done = null)
		{
			if (generated != null)
			{
				PausableSingleton<Stage>.Instance.UpdateGeneratedLevel(generated);
			}
			return behaviour.StartCoroutine(armySelection.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// The upgrade type is stored as the WorkerBusyPanel context.
		/// </summary>
		public static Coroutine LoadWorkerBusy(MonoBehaviour behaviour, UpgradeType type, Action pre = null, Action done = null)
		{
			WorkerBusyPanel.Context = type;
			return behaviour.StartCoroutine(workerBusy.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadGame(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(game.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadCampaign(MonoBehaviour behaviour, CampaignRule campaignRule, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(campaign.LoadAsync(behaviour, campaignRule, pre, done));
		}

		/// <summary>
		/// Chooses offer or harvest by comparing Harvest.CanHarvest for the currency type against
		/// the amount needed. E.g. needing 500 with 300 harvestable opens the offer; with 500 or
		/// more harvestable it opens the harvest scene. The success action travels in the context.
		/// </summary>
		public static Coroutine LoadMissingCurrency(MonoBehaviour behaviour, CurrencyValue currencyValue, Action success = null, Action pre = null, Action done = null)
		{
			MissingCurrencyContext context = new MissingCurrencyContext
			{
				CurrencyValue = currencyValue,
				Success = success
			};
			int harvestable = Singleton<Harvest>.Instance.CanHarvest(currencyValue.Type);
			if (harvestable < currencyValue.Value)
			{
				return LoadOffer(behaviour, context, pre, done);
			}
			return LoadHarvest(behaviour, context, pre, done);
		}

		/// <summary>
		/// Supply uses the supply harvest scene; every other currency type falls to the gold
		/// harvest scene.
		/// </summary>
		public static Coroutine LoadHarvest(MonoBehaviour behaviour, MissingCurrencyContext context, Action pre = null, Action done = null)
		{
			switch (context.CurrencyValue.Type)
			{
				case Currency.Supply:
					return behaviour.StartCoroutine(supplyHarvest.LoadAsync(behaviour, context, pre, done));
				default:
					return behaviour.StartCoroutine(goldHarvest.LoadAsync(behaviour, context, pre, done));
			}
		}

		/// <summary>
		/// Same split as LoadHarvest: Supply gets the supply offer, all other types the gold offer.
		/// </summary>
		public static Coroutine LoadOffer(MonoBehaviour behaviour, MissingCurrencyContext context, Action pre = null, Action done = null)
		{
			switch (context.CurrencyValue.Type)
			{
				case Currency.Supply:
					return behaviour.StartCoroutine(supplyOffer.LoadAsync(behaviour, context, pre, done));
				default:
					return behaviour.StartCoroutine(goldOffer.LoadAsync(behaviour, context, pre, done));
			}
		}
		

		public static Coroutine LoadTutorial(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(tutorial.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// The achievement is passed straight through as LoadAsync data.
		/// </summary>
		public static Coroutine LoadAchievementCollect(MonoBehaviour behaviour, Achievements.Achievement achievement, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(achievementCollect.LoadAsync(behaviour, achievement, pre, done));
		}


		/// <summary>
		/// The account list is the LoadAsync data for the selection scene.
		/// </summary>
		public static Coroutine LoadAccountSelection(MonoBehaviour behaviour, List<UpdateLayout.DbPlayer> accounts, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(accountSelection.LoadAsync(behaviour, accounts, pre, done));
		}

		public static Coroutine LoadDailyCurrency(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(dailyCurrency.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadAccountName(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(accountName.LoadAsync(behaviour, null, pre, done));
		}

		public static Coroutine LoadLeagueSelection(MonoBehaviour behaviour, Action pre = null, Action done = null)
		{
			return behaviour.StartCoroutine(leagueSelection.LoadAsync(behaviour, null, pre, done));
		}

		/// <summary>
		/// Push type and tutorial rule are stored statically on PushPanel; LoadAsync gets null
		/// data.
		/// </summary>
		public static Coroutine LoadPush(MonoBehaviour behaviour, PushType type, TrollsModel.TutorialRules.TutorialRule rule, Action pre = null, Action done = null)
		{
			PushPanel.Context = new PushPanel.PushContext
			{
				Tutorial = rule,
				Type = type
			};
			return behaviour.StartCoroutine(push.LoadAsync(behaviour, null, pre, done));
		}
		#endregion

	}
}
