/*
 * Runs the game's battles end to end under xUnit. Each test boots the Player against the data
 * folder and its own temporary folder, then builds by hand the Game scene objects the battle
 * reads, setting their private serialized fields through reflection. Play then selects a level
 * through the login server's Stage/Select call, generates it from the account's stage seed and
 * starts it, returning once the stage reports a fight. Tests advance frames with EngineHost and
 * Player.Boot.Run and check level ends, loaded result scenes, currencies and the static rules.
 * Dispose unhooks the static Stage events and stops the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brimedor;
using Brimedor.StateMachine;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Brimedor.Tests
{
	/// <summary>
	/// xUnit creates a new instance for every test, so the constructor and Dispose frame each test.
	/// </summary>
	[Collection("Engine")]
	public class BattleTests : IDisposable
	{
		readonly GameServer.Server server;
		/// <summary>
		/// Level ends reported during this test, in order; the tests compare it with one-element
		/// arrays, so a level that ended twice would fail them.
		/// </summary>
		readonly List<LevelEndType> ends = new List<LevelEndType>();
		/// <summary>The Game scene lives as long as the game, so Progressbar never leaves Stage.LevelStartedEvent: a test's would start its old bars in the next test's level.</summary>
		Action<LevelRule> progressbarStarted;

		/// <summary>
		/// Boots as the Player does, then adds the game scene's objects that the battle reads
		/// (their serialized fields as the scene sets them).
		/// </summary>
		public BattleTests()
		{
			// Called before the boot and before any GameObject below is created.
			EngineHost.Reset();
			// The second path gets a new Guid each time, so no two tests share that folder.
			server = global::Player.Boot.Start(DataPath(), Path.Combine(Path.GetTempPath(), "BrimedorBattleTest-" + Guid.NewGuid()));
			// Pumps the player until loading is over and the Village scene is loaded; 30 bounds
			// the wait.
			global::Player.Boot.Run(30, () => !Loading.IsLoading && SceneManager.GetSceneByName("Village").isLoaded);
			var scene = new GameObject("Game");
			// The scene object stays inactive while its components are added, so Unity does not
			// run Awake or OnEnable before the fields below are set.
			scene.SetActive(false);
			Add<Stage>(scene, "mainFSM", Resources.Load<FSMDesc>("FSM/MainFSM"), "playFSM", Resources.Load<FSMDesc>("FSM/PlayFSM"));
			Add<Layout>(scene, "sprite", scene.AddComponent<SpriteRenderer>());
			// The MainCamera tag lets Camera.main find this camera, as the spell-card test relies
			// on.
			var camera = new GameObject("Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			Add<CameraEffect>(scene, "camTransform", camera.transform);
			Add<FadeToBlack>(scene, "blackScreen", new GameObject("Black"), "blackScreenImage", scene.AddComponent<Image>());
			var healthbar = new GameObject("Healthbar");
			// Left inactive: it is only the prefab handed to GameOverlay, and it is its own
			// content.
			healthbar.SetActive(false);
			Add<Healthbar>(healthbar, "content", healthbar, "healthBackground", healthbar.AddComponent<Image>(), "health", healthbar.AddComponent<Image>(), "shield", healthbar.AddComponent<Image>());
			Add<GameOverlay>(scene, "raidWarning", scene.AddComponent<Animator>(), "healthbarPrefab", healthbar, "parent", scene.transform, "levelTitleStates", new FSMStates());
			scene.SetActive(true);
			// Subscribed only after the scene is active, so only ends of levels played in this
			// test are collected.
			Stage.LevelEndedEvent += OnLevelEnded;
		}

		/// <summary>
		/// CallerFilePath gives this source file's compile-time path, so the data folder is found
		/// from the source tree rather than the working directory:
		/// tests/Brimedor.Tests/BattleTests.cs resolves to 001_Brimedor two folders above the test
		/// project.
		/// </summary>
		static string DataPath([CallerFilePath] string file = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../001_Brimedor"));
		}

		public void Dispose()
		{
			Stage.LevelEndedEvent -= OnLevelEnded;
			Stage.LevelStartedEvent -= progressbarStarted;
			server.Stop();
		}

		void OnLevelEnded(LevelRule level, LevelEndType type)
		{
			ends.Add(type);
		}

		static void Add<T>(GameObject go, params object[] fields) where T : Component
		{
			Set(go.AddComponent<T>(), fields);
		}

		/// <summary>Sets serialized fields, also those a base class declares.</summary>
		static T Set<T>(T target, params object[] fields)
		{
			// Fields come as name and value pairs: "slider", sliderComponent. An odd count makes
			// fields[i + 1] throw.
			for (int i = 0; i < fields.Length; i += 2)
			{
				Type type = target.GetType();
				// GetField with NonPublic does not return private fields a base class declares, so
				// the lookup climbs the base types; a name no type declares runs off the top and
				// throws there.
				while (type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic) == null)
					type = type.BaseType;
				type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
			}
			// Returning the target lets Set wrap a new object initializer, as the progress-bar
			// test does.
			return target;
		}

		/// <summary>Selects, generates and starts the level as the campaign and army selection do.</summary>
		static Stage Play(string levelName)
		{
			LevelRule rule = Rules.Levels[levelName];
			bool selected = false;
			// The callback only records that a response arrived; the request mirrors what the
			// campaign sends, with the default reward.
			LoginServer.Execute("Stage/Select", new SelectStageRequest { Name = rule.Name, Reward = "Default", PowerLevel = rule.PowerLevel, Tutorial = Levels.IsTutorial(rule) }, response => selected = true);
			global::Player.Boot.Run(10, () => selected);
			// Fails the test if no response came within the bound above.
			Assert.True(selected);
			Stage stage = Stage.Instance;
			// The level comes from the account's current stage seed, which the first test shows
			// gives the same spawns every time.
			stage.UpdateGeneratedLevel(Templates.Instance.GenerateLevel(rule, LoginServer.Instance.Account.CurrentStageSeed));
			stage.Play();
			// Play returns only once the stage is fighting; 1000 bounds the wait.
			Assert.True(EngineHost.RunUntil(() => stage.Fight, 1000));
			return stage;
		}

		static string Spawns(GeneratedLevel level)
		{
			// Each spawn becomes "time name lane level", joined by semicolons, so two spawn lists
			// compare with one string equality.
			return string.Join(";", level.Spawns.Select(s => s.Time + " " + s.EnemyRule.Name + " " + s.Lane + " " + s.Level));
		}

		[Fact]
		public void OneSeedGeneratesTheSameSpawns()
		{
			LevelRule rule = Rules.Levels["Forest1_2"];
			GeneratedLevel first = Templates.Instance.GenerateLevel(rule, 1234);
			GeneratedLevel second = Templates.Instance.GenerateLevel(rule, 1234);
			Assert.NotEmpty(first.Spawns);
			Assert.Equal(Spawns(first), Spawns(second));
			// A different seed must change this level's spawns.
			Assert.NotEqual(Spawns(first), Spawns(Templates.Instance.GenerateLevel(rule, 4321)));
		}

		[Fact]
		public void AUnitUpgradeRechargesForItsUnitsStoredTime()
		{
			Stage stage = Play("Forest1_2");
			UpgradeRule slingshot = Upgrades.UpgradeRule("TrollSlingshotMulti");
			Assert.Equal(UpgradeType.Unit, slingshot.Type);
			stage.GameState.StartRechargeTimer(slingshot);
			// Right after starting, the time left is the unit's first level's full recharge time,
			// not the upgrade's own.
			Assert.Equal(Rules.Units["TrollSlingshotMulti"].Levels[0].RechargeTime, GameState.FindRechargeTime(slingshot).RechargeTimeLeft);
			Assert.False(GameState.GetRechargeProgress(slingshot).Done);
		}

		[Fact]
		public void TrollsThatKillEveryVikingWinWithThreeStars()
		{
			Stage stage = Play("Forest1_2");
			UpgradeRule slingshot = Upgrades.UpgradeRule("TrollSlingshotMulti");
			// Five lanes times two columns puts ten slingshots in columns 0 and 1.
			for (int lane = 0; lane < 5; lane++)
				for (int column = 0; column < 2; column++)
					Assert.NotNull(stage.AddTroll(slingshot, new Vector2(column, lane), true));

			Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("LevelVictory").isLoaded, 20000));
			Assert.Equal(new[] { LevelEndType.Victory }, ends);
			Assert.Empty(stage.Registry.FindVikings());
			// Every generated spawn has been removed, none left unspawned.
			Assert.Equal(stage.GeneratedLevel.Spawns.Count, stage.VikingsRemoved);
			Assert.True(Levels.IsCompleted("Forest1_2"));
			Assert.Equal(3, GameProgress.Instance.Data.Stages["Forest1_2"].Stars);
		}

		[Fact]
		public void AVikingThatGetsThroughLosesTheLevel()
		{
			Stage stage = Play("Forest1_2");

			Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("LevelDefeat").isLoaded, 20000));
			Assert.Equal(new[] { LevelEndType.Defeat }, ends);
			// Defeat is shown by a viking whose grid x has gone below 0, past the first column.
			Assert.Contains(stage.Registry.FindVikings(), viking => viking.Grid.x < 0);
			Assert.False(Levels.IsCompleted("Forest1_2"));
		}

		[Fact]
		public void ASpellSpendsItsGemsAndHitsTheUnitsInItsArea()
		{
			Stage stage = Play("Forest1_2");
			UpgradeRule spell = Upgrades.UpgradeRule("SpellPyroblast");
			// Waits until the spell has recharged, so casting is allowed.
			Assert.True(EngineHost.RunUntil(() => global::GameState.GetRechargeProgress(spell).Done, 1000));
			UnitRule chief = Rules.Units["VikingChief"];
			// The lookups below expect the second argument to become Grid.y: one chief on lane 1,
			// where the spell lands at cell 8, 1, and one on lane 4, outside its area.
			stage.AddViking(chief, 1, 1);
			stage.AddViking(chief, 4, 1);
			Viking inside = stage.Registry.FindVikings().First(viking => viking.UnitRule == chief && viking.Grid.y == 1);
			Viking outside = stage.Registry.FindVikings().First(viking => viking.UnitRule == chief && viking.Grid.y == 4);
			int gems = Currencies.Get(Currency.Gems);
			// The expected damage is the first attack of the first effect at the spell's current
			// level.
			int damage = SpellService.GetCurrentSpellLevelRule(spell.UpgradedEntityName).Effects[0].Attacks[0].Damage;

			stage.UseSpell(new Vector2(8, 1), spell);
			global::Player.Boot.Run(10, () => Currencies.Get(Currency.Gems) != gems);

			Assert.True(SpellService.GetCost(spell) > 0);
			Assert.Equal(gems - SpellService.GetCost(spell), Currencies.Get(Currency.Gems));
			// The inside viking loses exactly one hit's damage; the outside one keeps full health.
			Assert.Equal(inside.MaxHitPoints - damage, inside.HitPoints);
			Assert.Equal(outside.MaxHitPoints, outside.HitPoints);
		}

		[Fact]
		public void ASpellCardTappedThenTheFieldCastsTheSpell()
		{
			// The same GridFSM asset goes to Drag and MainGuiConnect, so both see one grid state.
			FSMDesc grid = Resources.Load<FSMDesc>("FSM/GridFSM");
			var panels = new GameObject("Panels");
			panels.SetActive(false);
			EntitySlotPanel spells = panels.AddComponent<EntitySlotPanel>();
			var gui = new GameObject("Gui");
			gui.SetActive(false);
			Add<Drag>(gui, "gridFSM", grid, "dragTrollFlag", Resources.Load<FlagDesc>("FSM/GridFSM/Flags/DragTroll"));
			Add<MainGuiConnect>(gui, "trollSlotPanel", panels.AddComponent<EntitySlotPanel>(), "spellSlotPanel", spells, "ultimateSlotPanel", panels.AddComponent<EntitySlotPanel>(), "gridFSM", grid,
				"offState", grid.StateByName("Off"), "targetAbility", grid.StateByName("TargetAbility"), "placeTroll", grid.StateByName("PlaceTroll"), "targetSpell", grid.StateByName("TargetSpell"),
				"sellTroll", grid.StateByName("SellTroll"), "trollPressed", grid.StateByName("TrollPressed"), "normal", grid.StateByName("Normal"));
			gui.SetActive(true);
			Play("Forest1_2");
			UpgradeRule spell = Upgrades.UpgradeRule("SpellPyroblast");
			Assert.True(EngineHost.RunUntil(() => global::GameState.GetRechargeProgress(spell).Done, 1000));
			int gems = Currencies.Get(Currency.Gems);
			SlotButton card = panels.AddComponent<SlotButton>();
			card.Rule = spell;

			// The card is selected before the click, as a real tap would leave it.
			spells.SelectedButton = card;
			spells.EntityClicked(spell);
			gui.GetComponent<MainGuiConnect>().OnFieldReleased(new Vector2(8, 1));
			global::Player.Boot.Run(10, () => Currencies.Get(Currency.Gems) != gems);

			Assert.Equal(gems - SpellService.GetCost(spell), Currencies.Get(Currency.Gems));

			// A spell without targeting or recharge casts on press; its release over the field (the
			// pointer, at the screen's corner, lies on cell 8, 1) casts nothing more.
			SpellLevelRule level = SpellService.GetCurrentSpellLevelRule(spell.UpgradedEntityName);
			level.Targeting = null;
			level.RechargeTime = 0;
			global::GameState.SetRechargeTime(spell, 0);
			// Puts the screen's lower-left corner on 8, 1: screen 0, 0 is viewport 0, 0, which
			// lies orthographicSize times aspect left of the camera and orthographicSize below it.
			// With size 5 and aspect 1.5 the camera goes to 15.5, 6.
			Camera.main.transform.position = new Vector3(8 + Camera.main.orthographicSize * Screen.width / Screen.height, 1 + Camera.main.orthographicSize, 0);
			Assert.True(gui.GetComponent<MainGuiConnect>().IsSpellValidAtPosition());
			gems = Currencies.Get(Currency.Gems);

			spells.EntityPressed(spell);
			spells.EntityReleased(spell);
			// One run step lets any second cast happen before the gems are checked.
			global::Player.Boot.Run(1, () => false);

			// Exactly one cost is spent, so press and release together cast once.
			Assert.Equal(gems - SpellService.GetCost(spell), Currencies.Get(Currency.Gems));
		}

		[Fact]
		public void AWonLevelAddsTheRulesExperience()
		{
			Stage stage = Play("Forest1_2");
			UpgradeRule slingshot = Upgrades.UpgradeRule("TrollSlingshotMulti");
			for (int lane = 0; lane < 5; lane++)
				for (int column = 0; column < 2; column++)
					stage.AddTroll(slingshot, new Vector2(column, lane), true);

			Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("LevelVictory").isLoaded, 20000));
			// The experience must equal exactly the level-won amount, so nothing else may have
			// added experience in this fresh save.
			Assert.Equal(Rules.Settings.Experience[ExperienceEventType.LevelWon], Experience.XP);
		}

		[Fact]
		public void TheProgressBarsFollowTheChiefAndTheWavesAndHideAtTheLevelsEnd()
		{
			var bar = new GameObject("Progressbar");
			bar.SetActive(false);
			var content = new GameObject("Content");
			content.transform.SetParent(bar.transform, false);
			// Both bar contents sit under Content, which Progressbar receives as its content.
			var waveBar = new GameObject("Wave", typeof(RectTransform));
			var bossBar = new GameObject("Boss");
			waveBar.transform.SetParent(content.transform, false);
			bossBar.transform.SetParent(content.transform, false);
			var wave = Set(new WaveProgressbarState { Contents = new List<GameObject> { waveBar } }, "flag", Resources.Load<FlagDesc>("FSM/ProgressbarFSM/Flags/Wave"),
				"slider", waveBar.AddComponent<Slider>(), "mileStoneParent", waveBar.transform, "milestonePrefab", new GameObject("Milestone", typeof(RectTransform)));
			var boss = Set(new BossProgressbarState { Contents = new List<GameObject> { bossBar } }, "flag", Resources.Load<FlagDesc>("FSM/ProgressbarFSM/Flags/Boss"), "slider", bossBar.AddComponent<Slider>());
			FSMDesc fsm = Resources.Load<FSMDesc>("FSM/ProgressbarFSM");
			var progressbar = Set(bar.AddComponent<Progressbar>(), "progressbarFSM", fsm, "offState", fsm.StateByName("Off"), "onState", fsm.StateByName("On"), "content", content, "wave", wave, "boss", boss,
				"heal", new HealProgressbarState { Contents = new List<GameObject>() }, "food", new FoodProgressbarState { Contents = new List<GameObject>() }, "time", new TimeProgressbarState { Contents = new List<GameObject>() });
			// Delegates with the same target and method are equal, so this one removes the bar's
			// own handler in Dispose.
			progressbarStarted = (Action<LevelRule>)Delegate.CreateDelegate(typeof(Action<LevelRule>), progressbar, "OnLevelStarted");
			bar.SetActive(true);
			Stage stage = Play("Forest1_5");
			UpgradeRule slingshot = Upgrades.UpgradeRule("TrollSlingshotMulti");
			for (int lane = 0; lane < 5; lane++)
				for (int column = 0; column < 2; column++)
					stage.AddTroll(slingshot, new Vector2(column, lane), true);

			// Waits for the boss to exist and take its first damage.
			Assert.True(EngineHost.RunUntil(() => boss.BossViking != null && boss.BossViking.HitPoints < boss.BossViking.MaxHitPoints, 20000));
			// One more frame lets the bars update after the hit.
			EngineHost.RunFrame();
			// With the slider showing hit points over maximum, 184 and 0.92 fit a boss of 200 hit
			// points: 184 / 200 = 0.92.
			Assert.Equal(184, boss.BossViking.HitPoints);
			Assert.Equal(0.92f, bossBar.GetComponent<Slider>().value);
			// The wave slider may lag the stage's progress by up to 0.01 but never exceed it.
			Assert.InRange(waveBar.GetComponent<Slider>().value, stage.WaveProgressPercent - 0.01f, stage.WaveProgressPercent);
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("LevelDefeat").isLoaded, 20000));
			Assert.False(waveBar.activeSelf || bossBar.activeSelf);
		}

		[Fact]
		public void Forest1_1StartsWithTheVikingItsTutorialFollows()
		{
			Viking viking = null;
			// The leftmost viking is captured while the level starts, before Play returns.
			Action<LevelRule> started = level => viking = Stage.Instance.Registry.FindViking(new UnitSideMatcher(UnitSide.Vikings, TargetingSelectionType.Left));
			Stage.LevelStartedEvent += started;
			Play("Forest1_1");
			Stage.LevelStartedEvent -= started;
			Assert.NotNull(viking);
		}

		[Fact]
		public void ADestroyedTutorialStageLeavesTheNextLevelAlone()
		{
			var tutorial = new GameObject("Tutorial");
			tutorial.AddComponent<Tutorial.SpellTutorialStage>();
			// Destroy takes effect at the end of a frame, so one frame is run before the level
			// starts.
			UnityEngine.Object.Destroy(tutorial);
			EngineHost.RunFrame();
			float volume = Sound.Instance.SfxVolume;

			Play("Tutorial1_1");

			// The destroyed tutorial stage must not have changed the sound effects volume.
			Assert.Equal(volume, Sound.Instance.SfxVolume);
		}

		[Fact]
		public void AHealEffectGoesBackToThePoolOnceItsTimeIsUp()
		{
			var prefab = new GameObject("Heal");
			prefab.SetActive(false);
			Add<HealParticle>(prefab, "systems", new List<ParticleSystem>(), "timer", 1f);
			var heal = PoolService.Get<HealParticle>(prefab);
			// The prefab tells the effect which pool it goes back to.
			heal.Prefab = prefab;

			Assert.True(EngineHost.RunUntil(() => !heal.gameObject.activeSelf, 60));
			// The pool hands back the very same object for that prefab.
			Assert.Same(heal.gameObject, PoolService.Get(prefab, null));
		}

		[Fact]
		public void TheGridIsNormalWhenPlayStarts()
		{
			Play("Forest1_2");
			// Play leaves the grid's state machine in its Normal state.
			Assert.Equal("Normal", Resources.Load<FSMDesc>("FSM/GridFSM").CurrentStateName);
		}
	}
}
