/*
 * Integration tests that boot the player against an in-process game server in a fresh temp folder,
 * then drive the village, tutorials, campaign, army and shop screens. xUnit makes a new instance
 * for each test, so the constructor boots and waits for the Village scene before every test and
 * Dispose stops the server after it. Screens not loaded from their scenes are rebuilt by hand:
 * components are added to inactive GameObjects, their private serialized fields are set by
 * reflection, and then the object is activated. Button clicks and service calls drive the game,
 * and RunUntil runs frames until the expected state shows or a timeout passes. Clock.UtcNow,
 * shared with the server, is moved forward to make time pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Brimedor.Army;
using Brimedor.Campaign;
using Brimedor.Preview;
using Brimedor.StateMachine;
using Brimedor.Village;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Brimedor.Tests
{
	/// <summary>
	/// The village, tutorial and campaign jobs on a booted game talking to the server stand-in.
	/// </summary>
	public class VillageTests : IDisposable
	{
		/// <summary>
		/// Returned by Boot.Start; tests add offers to it, and Dispose stops it.
		/// </summary>
		private readonly GameServer.Server server;

		public VillageTests()
		{
			// Clears engine state left by an earlier test before booting again.
			EngineHost.Reset();
			// Each boot gets its own folder named with a new Guid, so no saved state carries over
			// between tests.
			server = global::Player.Boot.Start(global::Player.Boot.FindDataPath(), Path.Combine(Path.GetTempPath(), "BrimedorVillageTest-" + Guid.NewGuid()));
			// Boot, loading and the Village scene get up to 30 seconds; a slower start fails the
			// test here.
			Assert.True(RunUntil(() => !Loading.IsLoading && SceneManager.GetSceneByName("Village").isLoaded, 30));
		}

		public void Dispose()
		{
			// Undoes any clock shift a test made, since the server reads the same clock.
			Clock.UtcNow = DateTime.UtcNow;
			server.Stop();
		}

		/// <summary>
		/// Runs frames at the player's pace until done; the server answers on its own thread.
		/// </summary>
		private static bool RunUntil(Func<bool> done, double seconds)
		{
			// Stops either when done holds or when the seconds run out.
			global::Player.Boot.Run(seconds, done);
			// Checks done once more so the caller can tell a met condition (true) from a timeout
			// (false).
			return done();
		}

		/// <summary>
		/// Whether a screen's load has finished and its state is on; a test waits for the screens it
		/// opens, as a load left half-way holds up every later one.
		/// </summary>
		private static bool Showing(string scene)
		{
			// Scenes are looked up by their asset path, "Assets/Scenes/<name>.unity".
			return SceneService.FindScene("Assets/Scenes/" + scene + ".unity").SceneState.State.IsCurrentState;
		}

		[Fact]
		public void TappingAFullMineAddsItsCurrencyAndEmptiesTheMine()
		{
			// The village screen's objects, as its scene holds them. The portal's gizmo belongs to
			// that scene too, so the campaign entity is left out.
			Rules.VillageEntities.Remove("Forest");
			var panel = new GameObject("Village", typeof(RectTransform)).AddComponent<VillageEntityPanel>();
			// The panel places its entities under its own transform, as the content field normally
			// set in the scene would.
			typeof(VillageEntityPanel).GetField("content", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, panel.transform);
			Object.Instantiate(Resources.Load<GameObject>("Prefabs/HarvestingEffects"));
			Assert.True(RunUntil(() => panel.Initialized, 10));
			var mine = (VillageBuildingEntity)panel.VillageEntities.Find(entity => entity.Name == "GoldMine1");

			// Two hours on, the mine is full; the server shares the game's clock.
			Clock.UtcNow = DateTime.UtcNow.AddHours(2);
			// After two hours the mine's stored amount equals its level's capacity; for example,
			// with a capacity of 200 and 500 gold held, the wait below expects 700.
			int capacity = BuildingService.LevelRule(mine.Upgrade).CurrencyCapacity;
			Assert.Equal(capacity, mine.Upgrade.HarvestAmount.Value);
			int gold = Currencies.Get(Currency.Gold);

			mine.Settings.Button.onClick.Invoke();

			// The harvest completes through the server, so the gold is polled rather than read
			// right away.
			Assert.True(RunUntil(() => Currencies.Get(Currency.Gold) == gold + capacity, 10));
			Clock.UtcNow = DateTime.UtcNow;
			// After the tap has been answered and the clock reset, the mine reads empty.
			Assert.Equal(0, mine.Upgrade.HarvestAmount.Value);
		}

		[Fact]
		public void PlayTutorialRunsTheLowestOrderRuleWhoseConditionsHold()
		{
			// Out of order; the first one's condition fails on a new player.
			AddGuideTutorial("Third", 3);
			AddGuideTutorial("First", 1, new TutorialConditionRule { Type = TutorialConditionType.HasPlayedStage, Stage = "Forest1_5" });
			AddGuideTutorial("Second", 2, new TutorialConditionRule { Type = TutorialConditionType.NotHasPlayedStage, Stage = "Forest1_5" });

			Tutorials.Instance.PlayTutorial(LocationType.GemShop);

			// "First" fails its condition and "Third" has a higher order, so order 2 wins.
			Assert.Equal("Second", Tutorials.CurrentTutorial.Name);
			// The guide's text key is "GUIDE_" plus the tutorial's name, as AddGuideTutorial sets
			// it.
			Assert.Equal("GUIDE_Second", Guide.Context.Rule.Textkey);
			Assert.True(RunUntil(() => Showing("Guide"), 10));
		}

		private static void AddGuideTutorial(string name, int sortOrder, params TutorialConditionRule[] conditions)
		{
			// Writing by name replaces any rule of the same name; with no conditions passed the
			// list is empty, so the rule always qualifies.
			Rules.Tutorials[name] = new TutorialRule
			{
				Name = name,
				Location = LocationType.GemShop,
				SortOrder = sortOrder,
				Conditions = new List<TutorialConditionRule>(conditions),
				Action = new TutorialActionRule { Id = ActionId.Guide },
				GuideLocalizationKey = "GUIDE_" + name
			};
		}

		[Fact]
		public void ChoosingACampaignLevelSelectsItOnTheServerAndGeneratesIt()
		{
			// Completing Tutorial1_1 is what makes Forest1_1 available for the check below.
			Levels.Complete("Tutorial1_1", 3);
			var level = Levels.AllLevels(new List<LevelRule> { Levels.Get("Forest1_1") })[0];
			Assert.True(level.Available);
			var button = Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelButton")).GetComponent<LevelButton>();
			button.Level = level;
			button.UpdateLayout();
			Assert.Equal("1", button.transform.Find("Label").GetComponent<Text>().text);
			// Kept to prove the server replaced the stage after the selection.
			DbStage before = LoginServer.Stage;

			button.Button.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Stage.HasInstance() && Stage.Instance.GeneratedLevel != null, 10));
			// The server's answer to the selection.
			Assert.NotSame(before, LoginServer.Stage);
			Assert.Equal(level.LevelRule.PowerLevel, LoginServer.Stage.PowerLevel);
			Assert.Equal("Forest1_1", Stage.Instance.GeneratedLevel.LevelRule.Name);
			Assert.True(RunUntil(() => Showing("ArmySelection"), 10));
		}

		/// <summary>
		/// Adds a component with its serialized fields as the scene sets them.
		/// </summary>
		private static T Add<T>(GameObject go, params object[] fields) where T : Component
		{
			// AddComponent on an active object runs Awake at once, before SetSerialized fills the
			// fields; callers therefore add components to inactive objects and activate them
			// afterwards.
			T component = go.AddComponent<T>();
			SetSerialized(component, fields);
			return component;
		}

		/// <summary>
		/// The village screen's objects, as its scene holds them: the entities, the gizmo prefab with
		/// the parts its buttons use, and the controller (without the welcome sequence's states).
		/// </summary>
		private static VillageEntityPanel Village()
		{
			// Kept inactive because it serves as the prefab the gizmo manager copies.
			var gizmo = new GameObject("Gizmo", typeof(RectTransform), typeof(Animator), typeof(Polyglot.LocalizedText));
			gizmo.SetActive(false);
			// Each named child is created directly under the gizmo through its transform's parent.
			Func<string, GameObject> child = name => new GameObject(name) { transform = { parent = gizmo.transform } };
			GameObject spells = child("Spells");
			Add<VillageEntityGizmo>(gizmo, "rect", gizmo.GetComponent<RectTransform>(), "animator", gizmo.GetComponent<Animator>(), "entityName", gizmo.GetComponent<Polyglot.LocalizedText>(),
				"entityLevel", gizmo.GetComponent<Text>(), "speedupButton", new CurrencyButtonContent { Button = child("Speedup").AddComponent<Button>() },
				"wizardTowerButton", new ButtonContent { Content = spells, Button = spells.AddComponent<Button>() }, "leagueButton", new ButtonContent { Button = child("League").AddComponent<Button>() });
			var scene = new GameObject("Village", typeof(RectTransform));
			scene.SetActive(false);
			var panel = Add<VillageEntityPanel>(scene, "content", scene.transform);
			Add<VillageGizmoManager>(scene, "content", scene.transform, "gizmoPrefab", gizmo);
			// Blank FSM states keep the controller from driving the welcome sequence.
			Add<VillageController>(scene, "mainVillage", new FSMState(), "village", new FSMState());
			// Activating the scene runs Awake on all three components only now, after their fields
			// are set.
			scene.SetActive(true);
			Assert.True(RunUntil(() => panel.Initialized, 10));
			// The controller joins the panel's taps once the panel is there, a frame or two later.
			global::Player.Boot.Run(0.2, () => false);
			return panel;
		}

		[Fact]
		public void TappingTheForestPortalOpensItsCampaign()
		{
			VillageEntity forest = Village().VillageEntities.Find(entity => entity.Name == "Forest");

			forest.Settings.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Showing("Campaign"), 10));
			// The Campaign state's context is the Forest campaign rule itself, the same instance.
			Assert.Same(Rules.Campaigns["Forest"], FSMStack.GetContext(SceneService.FindScene("Assets/Scenes/Campaign.unity").SceneState.State));
		}

		[Fact]
		public void TheLeagueEntityAndAGizmosLeagueButtonOpenTheLeague()
		{
			List<VillageEntity> entities = Village().VillageEntities;
			VillageEntity barracks = entities.Find(entity => entity.Name == "Barracks");
			// The League screen should push exactly one entry onto the stack.
			int stacked = FSMStack.Count;

			barracks.Settings.Button.onClick.Invoke();
			// The Barracks tap selects it, so the League tap then comes while another entity is
			// selected.
			Assert.Same(barracks, VillageEntityPanel.SelectedEntity);
			entities.Find(entity => entity.Name == "League").Settings.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Showing("League"), 10));
			Assert.Equal(stacked + 1, FSMStack.Count);
			// Pops the League screen, so the second route opens it from a closed state.
			FSMService.GoBackInStack();
			// Village() keeps the Forest entity, so its gizmo's League button is there to press.
			entities.Find(entity => entity.Name == "Forest").Gizmo.LeagueButton.Button.onClick.Invoke();
			Assert.True(RunUntil(() => Showing("League"), 10));
		}

		[Fact]
		public void TheWizardTowersGizmoOffersSpells()
		{
			VillageEntity tower = Village().VillageEntities.Find(entity => entity.Name == "WizardTower");

			tower.Settings.Button.onClick.Invoke();

			// The tap opens the tower's gizmo at once, with its spells content shown.
			Assert.True(tower.Gizmo.IsOpen);
			Assert.True(tower.Gizmo.WizardTowerButton.Content.activeSelf);
			Add<VillageOverlay>(new GameObject("VillageOverlay"), "villageCamera", new GameObject("Camera").AddComponent<Camera>());
			// The gizmo joins its buttons at its Start, a frame after it opens.
			EngineHost.RunFrame();
			tower.Gizmo.WizardTowerButton.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Showing("EntityUpgrade"), 10));
			var list = (EntityUpgradePanel.EntityUpgradePanelContext)FSMStack.GetContext(SceneService.FindScene("Assets/Scenes/EntityUpgrade.unity").SceneState.State);
			// The upgrade list is opened for the Wizard Tower's location.
			Assert.Equal(LocationType.WizardTower, list.Location);
		}

		/// <summary>
		/// Whether the object is among a static event's listeners.
		/// </summary>
		private static bool Listens(object listener, Type type, string eventName)
		{
			// A field-like event is stored in a delegate field of the same name, which is null
			// when the event has no listeners.
			var handlers = (Delegate)type.GetField(eventName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
			// Matches on each handler's target, so only instance methods of the given object
			// count.
			return handlers != null && Array.Exists(handlers.GetInvocationList(), handler => ReferenceEquals(handler.Target, listener));
		}

		[Fact]
		public void WhatGoesWithTheVillageSceneNoLongerAnswersTheGamesEvents()
		{
			// An opened gizmo, a button badge and a styled label of the village scene.
			VillageEntityPanel panel = Village();
			VillageEntity tower = panel.VillageEntities.Find(entity => entity.Name == "WizardTower");
			tower.Settings.Button.onClick.Invoke();
			VillageEntityGizmo gizmo = tower.Gizmo;
			var badges = new GameObject("Badges");
			badges.SetActive(false);
			var marker = Add<VillageButtonMarker>(badges, "achievementMarker", new GameObject("Badge"), "achievementScene", Resources.Load<SceneState>("SceneStates/Achievement"),
				"upgradeMarker", new GameObject("Badge"), "currentUpgradesScene", Resources.Load<SceneState>("SceneStates/Collect"));
			badges.SetActive(true);
			var style = new Style.TextStyleSetting { FontSetting = new Style.FontSetting { Size = 20 } };
			SetSerialized(style, "shadowSetting", new Style.ShadowSetting(), "outlineSetting", new Style.ShadowSetting());
			var label = new GameObject("Label").AddComponent<Text>();
			Add<Style.StyledText>(label.gameObject, "graphic", label, "textStyleSetting", style);
			// Lets the new components start and subscribe before the listener checks.
			global::Player.Boot.Run(0.2, () => false);
			Assert.True(Listens(gizmo, typeof(Upgrades), "UpgradeStarted"));
			Assert.True(Listens(marker, typeof(FSMService), "StateChanged"));
			Assert.Equal(20, label.fontSize);

			// Unity destroys objects at the end of the frame, hence the RunFrame call before
			// checking.
			Object.Destroy(panel.gameObject);
			Object.Destroy(badges);
			Object.Destroy(label.gameObject);
			EngineHost.RunFrame();
			// If the destroyed StyledText still listened, this change would set the label to 30.
			style.FontSetting.Size = 30;
			Style.StyleManager.InvokeOnStyleChanged();

			// All three upgrade events must have dropped the gizmo, not only the one checked
			// before.
			foreach (string upgradeEvent in new[] { "UpgradeStarted", "UpgradeCompleted", "UpgradeCollected" })
				Assert.False(Listens(gizmo, typeof(Upgrades), upgradeEvent));
			Assert.False(Listens(marker, typeof(FSMService), "StateChanged"));
			Assert.Equal(20, label.fontSize);
		}

		[Fact]
		public void AScreenLoadWaitsForTheOneUnderWayEvenAfterAnOpenScreenIsShownAgain()
		{
			var behaviour = new GameObject("Loader").AddComponent<BehaviourExt>();
			GameScene league = SceneService.FindScene("Assets/Scenes/League.unity"), supplyShop = SceneService.FindScene("Assets/Scenes/SupplyShop.unity");

			// Three loads are queued back to back: League is under way, the already open Village
			// is shown again, and SupplyShop must still wait for League.
			SceneService.LoadLeague(behaviour);
			SceneService.LoadVillage(behaviour);
			SceneService.LoadSupplyShop(behaviour);

			// When SupplyShop starts, the League load must already be done.
			Assert.True(RunUntil(() => supplyShop.IsStarted, 10));
			Assert.True(league.IsDone);
			Assert.True(RunUntil(() => Showing("SupplyShop"), 10));
		}

		[Fact]
		public void ATrollPreviewShowsTheTroll()
		{
			var preview = new UnitPreview();

			preview.CreateUnit(Upgrades.UpgradeRule("TrollFighterBrute"));

			Assert.True(preview.HasUnit);
		}

		[Fact]
		public void TheArmyReopensWithEachSlotsTrollAndAnEmptySlotTakesATroll()
		{
			// The army screen needs a generated level to open for.
			GeneratedLevel level = Templates.Instance.GenerateLevel(Rules.Levels["Forest1_1"], 1);
			// The army screen as its scene holds it: the troll layout's marks and slot prefab, the
			// spell slot, the labels its layout updates.
			var slotPrefab = new GameObject("TrollSlot");
			slotPrefab.SetActive(false);
			Func<GameObject, string, GameObject> child = (parent, name) => new GameObject(name) { transform = { parent = parent.transform } };
			Add<SelectionUnitSlot>(slotPrefab, "content", child(slotPrefab, "Content").transform, "empty", child(slotPrefab, "Empty"));
			var spellPrefab = new GameObject("SpellSlot");
			spellPrefab.SetActive(false);
			Add<SlotButton>(spellPrefab, "animator", spellPrefab.AddComponent<Animator>());
			var scene = new GameObject("ArmySelection");
			scene.SetActive(false);
			var marks = new List<Transform>();
			// Five marks shared by the troll and viking layouts.
			for (int i = 0; i < 5; i++)
				marks.Add(child(scene, "Mark" + i).transform);
			var cost = new ResourceContent { Content = scene };
			SetSerialized(cost, "label", scene.AddComponent<IntLabel>());
			var army = Add<ArmySelection>(scene, "scene", Resources.Load<SceneState>("SceneStates/ArmySelection"), "armyCamera", scene.AddComponent<Camera>(), "content", child(scene, "Content"),
				"background", scene.AddComponent<Image>(), "trollSlotPositionsLayout", Add<UnitPositionLayout>(child(scene, "Trolls"), "prefab", slotPrefab, "content", scene.transform, "scale", 1f, "unitPositions", marks),
				"vikingSlotPositionsLayout", Add<UnitPositionLayout>(child(scene, "Vikings"), "prefab", slotPrefab, "content", scene.transform, "scale", 1f, "unitPositions", marks),
				"spellSlotPrefab", spellPrefab, "ultimateSlotPrefab", spellPrefab, "ultimateSlotContent", scene.transform, "spellSlotContent", scene.transform, "timeToPlayContent", child(scene, "TimeToPlay"),
				"cost", cost, "levelTitleText", scene.AddComponent<Polyglot.LocalizedText>());
			scene.SetActive(true);
			// The private slot list is read once and inspected after the second opening.
			var trolls = (List<SelectionUnitSlot>)typeof(ArmySelection).GetField("trollSlots", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(army);

			// Opened, backed out of and opened again: the pooled slots come back in another order.
			SceneService.LoadArmySelection(army, level);
			Assert.True(RunUntil(() => army.IsOpen, 10));
			FSMService.GoBackInStack();
			Assert.True(RunUntil(() => !army.IsOpen, 10));
			SceneService.LoadArmySelection(army, level);
			Assert.True(RunUntil(() => army.IsOpen, 10));

			foreach (SelectionUnitSlot slot in trolls)
			{
				UnitSettings[] units = slot.GetComponentsInChildren<UnitSettings>();
				// Unity names an instantiated copy "<prefab>(Clone)", so a filled slot must hold
				// exactly its troll's clone and an empty slot none.
				Assert.Equal(slot.Rule == null ? new string[0] : new[] { slot.UnitRule.Prefab + "(Clone)" }, Array.ConvertAll(units, unit => unit.name));
			}
			SelectionUnitSlot empty = trolls.Find(slot => slot.Rule == null);
			// Tapping an empty slot opens the upgrade list to pick a troll.
			empty.OnClick(new PointerEventData());
			Assert.True(RunUntil(() => Showing("EntityUpgrade"), 10));
			UpgradeRule troll = Upgrades.UpgradeRule("TrollRockShield");
			army.SelectUpgradeRule(troll);

			// The picked rule is stored for the slot's index.
			Assert.Same(troll, ArmyService.FindRule(UpgradeType.Unit, empty.Index));
		}

		[Fact]
		public void ChoosingAnAccountLeavesTheStackEmpty()
		{
			// The same account twice gives the selection screen two entries.
			var accounts = new List<UpdateLayout.DbPlayer> { LoginServer.Instance.Account, LoginServer.Instance.Account };
			int stacked = FSMStack.Count;
			SceneService.LoadAccountSelection(LoginServer.Instance, accounts);
			Assert.True(RunUntil(() => Showing("AccountSelection"), 10));
			// The panel is built after the screen shows, inactive until its fields are set.
			var scene = new GameObject("AccountSelection");
			scene.SetActive(false);
			var panel = Add<AccountSelectionPanel>(scene, "scene", Resources.Load<SceneState>("SceneStates/AccountSelection"), "title", scene.AddComponent<Polyglot.LocalizedText>());
			scene.SetActive(true);

			panel.Select(accounts[1]);

			// Picking an account returns the stack to its size from before the screen was pushed.
			Assert.Equal(stacked, FSMStack.Count);
			Assert.False(Showing("AccountSelection"));
		}

		[Fact]
		public void WaitingAchievementsShowOneAfterTheOtherAtVillageEntryAndAfterAWonFight()
		{
			// A new game's empty stack (the static list outlives an earlier test's game).
			FSMStack.Stack.Clear();
			// Barracks level 1 and ten kills: two achievements to collect; no tutorial waits.
			GameProgress.Instance.Data.VikingKillCounts["VikingWarrior"] = 10;
			Levels.Complete("Tutorial1_1", 3);
			Levels.Complete("Forest1_1", 3);
			// The collect popup as its scene holds it.
			var root = new GameObject("AchievementCollect");
			root.SetActive(false);
			var content = new GameObject("Content");
			content.transform.parent = root.transform;
			var dialog = content.AddComponent<DialogPanel>();
			SetSerialized(dialog, "animator", content.AddComponent<Animator>());
			var entry = new GameObject("Entry").AddComponent<AchievementEntry>();
			var label = entry.gameObject.AddComponent<IntLabel>();
			label.Format = "{0}";
			var slider = new ProgressSlider { text = entry.gameObject.AddComponent<UnityEngine.UI.Text>() };
			SetSerialized(slider, "slider", entry.gameObject.AddComponent<UnityEngine.UI.Slider>());
			var rewards = new ResourceContent { Content = entry.gameObject };
			SetSerialized(rewards, "label", label);
			var collect = new ButtonContent { Button = new GameObject().AddComponent<UnityEngine.UI.Button>() };
			SetSerialized(entry, "animator", entry.gameObject.AddComponent<Animator>(), "title", entry.gameObject.AddComponent<Polyglot.LocalizedText>(),
				"description", entry.gameObject.AddComponent<Polyglot.LocalizedText>(), "progress", slider, "collectButton", collect, "rewards", rewards);
			var close = new ButtonContent { Button = new GameObject().AddComponent<UnityEngine.UI.Button>() };
			var popup = root.AddComponent<Brimedor.Village.UI.AchievementCollectPanel>();
			SetSerialized(popup, "scene", SceneService.FindScene("Assets/Scenes/AchievementCollect.unity").SceneState, "dialogPanel", dialog,
				"content", content, "close", close, "achievementEntry", entry);
			root.SetActive(true);
			// The village screen's objects.
			Rules.VillageEntities.Remove("Forest");
			var panel = new GameObject("Village", typeof(RectTransform)).AddComponent<VillageEntityPanel>();
			SetSerialized(panel, "content", panel.transform);
			var controller = new GameObject("VillageController").AddComponent<VillageController>();
			// Real FSMs are used here, so the controller's welcome sequence runs, starting from
			// the village FSM's "Off" state.
			FSMDesc main = FSMService.FSMByName("MainFSM"), village = FSMService.FSMByName("VillageFSM");
			SetSerialized(controller, "mainVillage", new FSMState { FSM = main, State = main.StateByName("Village") },
				"village", new FSMState { FSM = village, State = village.StateByName("Off") }, "blocker", new GameObject("Blocker"));
			int viewed = 0;
			// Counts how often the controller reports the village as viewed.
			controller.VillageViewed.AddListener(() => viewed++);

			var shown = new List<string>();
			// Two achievements wait; each pass waits for the popup to show one not shown yet, then
			// collects it and closes the popup.
			for (int i = 0; i < 2; i++)
			{
				Assert.True(RunUntil(() => popup.IsOpen && entry.Achievement != null && !shown.Contains(entry.Achievement.Name), 5));
				shown.Add(entry.Achievement.Name);
				collect.Button.OnPointerClick(null);
				close.Button.OnPointerClick(null);
			}

			// After the sequence the popup is closed, the stack is empty and the village FSM is
			// back in "Off", with one view counted.
			Assert.True(RunUntil(() => !popup.IsOpen && FSMStack.Count == 0 && village.CurrentState.Name == "Off", 5));
			Assert.Equal(1, viewed);

			// A league fight won, its two screens stacked below it; Continue runs the sequence again.
			GameProgress.Instance.Data.VikingKillCounts["VikingWarrior"] = 50;
			SceneService.LoadLeague(controller);
			SceneService.LoadLeagueSelection(controller);
			SceneService.LoadGame(controller);
			Add<Layout>(new GameObject("Game"), "sprite", new GameObject("Background").AddComponent<SpriteRenderer>());
			var victory = new GameObject("LevelVictory");
			victory.SetActive(false);
			var continueButton = new ButtonContent { Button = new GameObject().AddComponent<UnityEngine.UI.Button>() };
			Add<LevelVictoryPanel>(victory, "scene", SceneService.FindScene("Assets/Scenes/LevelVictory.unity").SceneState, "content", new GameObject("Content"),
				"stars", victory.AddComponent<VictoryStars>(), "trollsLost", victory.AddComponent<IntLabel>(), "continueButton", continueButton);
			victory.SetActive(true);
			SceneService.LoadVictoryPanel(controller, 3, 0);
			Assert.True(RunUntil(() => Showing("LevelVictory"), 10));
			Assert.Equal(2, FSMStack.Count);

			continueButton.Button.onClick.Invoke();

			Assert.True(RunUntil(() => popup.IsOpen && entry.Achievement.Name == "Default", 5));
			// The second run of the sequence counts as a second view.
			Assert.Equal(2, viewed);
		}

		private static void SetSerialized(object target, params object[] namesAndValues)
		{
			// Arguments come in name/value pairs; an odd count fails on the missing value.
			for (int i = 0; i < namesAndValues.Length; i += 2)
				for (Type type = target.GetType(); type != null; type = type.BaseType)
				{
					FieldInfo field = type.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic);
					// Stops at the first class that declares the name; a name found nowhere is
					// skipped without error.
					if (field != null)
					{
						field.SetValue(target, namesAndValues[i + 1]);
						break;
					}
				}
		}

		[Fact]
		public void AFinishedTutorialIsNoLongerCurrent()
		{
			// Order 0 and no conditions make this the tutorial chosen for the shop.
			AddGuideTutorial("Only", 0);

			Tutorials.Instance.PlayTutorial(LocationType.GemShop);
			RunUntil(() => Showing("Guide"), 10);
			// Finishing clears the current tutorial even though its guide is still showing.
			Tutorials.FinishCurrentTutorial();

			Assert.Null(Tutorials.CurrentTutorial);
		}

		[Fact]
		public void ATipShownWhileTheLastOneClosesStaysOpen()
		{
			var text = new GameObject("Text", typeof(Polyglot.LocalizedText));
			var content = new TextContent { Content = text };
			SetSerialized(content, "text", text.GetComponent<Polyglot.LocalizedText>());
			var tips = new GameObject("Tips");
			Add<Tutorial.TutorialTips>(tips, "textContent", content, "animator", tips.AddComponent<Animator>());

			Tutorial.TutorialController.ShowTips("TIP_A");
			global::Player.Boot.Run(0.1, () => false);
			// Closing twice in a row starts only one close.
			Tutorial.TutorialController.CloseTips();
			Tutorial.TutorialController.CloseTips();
			global::Player.Boot.Run(0.2, () => false);
			// TIP_B is shown while the closing of TIP_A may still be running; after a further
			// second the tips must still be open.
			Tutorial.TutorialController.ShowTips("TIP_B");
			global::Player.Boot.Run(1, () => false);

			Assert.True(Tutorial.TutorialTips.Instance.IsOpen);
		}

		[Fact]
		public void DuringAForcedStepOnlyTheForcedEntityReacts()
		{
			Rules.VillageEntities.Remove("Forest");
			var panel = new GameObject("Village", typeof(RectTransform)).AddComponent<VillageEntityPanel>();
			SetSerialized(panel, "content", panel.transform);
			Assert.True(RunUntil(() => panel.Initialized, 10));
			VillageEntity townHall = panel.VillageEntities.Find(entity => entity.Name == "TownHall");
			VillageEntity barracks = panel.VillageEntities.Find(entity => entity.Name == "Barracks");
			var clicked = new List<VillageEntity>();
			panel.AddEntityClicked(clicked.Add);

			// The true argument marks TownHall as the forced step.
			panel.SelectUpgrade("TownHall", true);
			barracks.Settings.Button.OnPointerClick(null);
			townHall.Settings.Button.OnPointerClick(null);

			// The Barracks tap reaches no listener, so only the town hall appears.
			Assert.Equal(new[] { townHall }, clicked);
		}

		[Fact]
		public void AGoldShopEntryBuysItsOffer()
		{
			// On the server the offer trades 5 gems for 100 gold; the client fetches it
			// asynchronously.
			server.Offers.Add(new DbOffer { _id = "gold", Name = "GoldPack", Currency = Currency.Gems, Amount = 5, Location = "GoldShop",
				Content = new DbOfferContent { Currency = Currency.Gold, Amount = 100 } });
			List<Offer> offers = null;
			Offers.Instance.Find(LocationType.GoldShop, found => offers = found);
			Assert.True(RunUntil(() => offers != null, 10));
			// The shop with its scene state, and the entry's objects as its entry prefab holds them; the
			// entry's icon is not in the registry.
			var shop = new GameObject("GoldShop");
			shop.SetActive(false);
			Add<Village.Shop.GoldShopPanel>(shop, "scene", Resources.Load<SceneState>("SceneStates/GoldShop"));
			shop.SetActive(true);
			var button = new GameObject("Button").AddComponent<UnityEngine.UI.Button>();
			var entry = Add<Village.UI.GoldShopEntry>(new GameObject("GoldShopEntry"), "title", new GameObject("Title").AddComponent<Polyglot.LocalizedText>(),
				"text", new GameObject("Text").AddComponent<Polyglot.LocalizedText>(), "image", new GameObject("Image").AddComponent<UnityEngine.UI.Image>(),
				"cost", new GameObject("Cost").AddComponent<IntLabel>(), "button", new ButtonContent { Button = button });
			// Taken before buying, so the expected result is gold plus 100 and gems minus 5.
			int gold = Currencies.Get(Currency.Gold), gems = Currencies.Get(Currency.Gems);

			entry.UpdateLayout(offers[0]);
			button.onClick.Invoke();

			Assert.True(RunUntil(() => Currencies.Get(Currency.Gold) == gold + 100, 10));
			Assert.Equal(gems - 5, Currencies.Get(Currency.Gems));
		}

		[Fact]
		public void HarvestingIntoAFullStorageShowsTheBanner()
		{
			// The town hall stores no more gold than the player holds.
			BuildingService.LevelRule(Upgrades.Instance.Upgrade("TownHall")).Storage[Currency.Gold] = Currencies.Get(Currency.Gold);
			// An hour on, the mine has gold to harvest.
			Clock.UtcNow = DateTime.UtcNow.AddHours(1);

			Harvest.Instance.HarvestUpgrade(Upgrades.Instance.Upgrade("GoldMine1"));

			Assert.True(RunUntil(() => Showing("BannerPopup"), 10));
		}

		[Fact]
		public void HarvestAllThenTheRetriedUpgradeStarts()
		{
			Upgrade townHall = Upgrades.Instance.Upgrade("TownHall");
			int gold = Currencies.Get(Currency.Gold), gems = Currencies.Get(Currency.Gems);
			// Brings the gold down to 300 and waits for the removal to settle.
			Currencies.Remove(Currency.Gold, gold - 300);
			Assert.True(RunUntil(() => Currencies.Get(Currency.Gold) == 300, 10));
			// Two hours on, the mine holds the 200 gold that the town hall's 500 lack.
			Clock.UtcNow = DateTime.UtcNow.AddHours(2);
			Assert.Equal(200, Harvest.Instance.CanHarvest(Currency.Gold));
			// The gold harvest screen's button, with the context the upgrade screen gives it.
			var holder = new GameObject("GoldHarvest");
			holder.SetActive(false);
			var panel = holder.AddComponent<GoldHarvestPanel>();
			// The context's Success callback restarts the town hall upgrade once the gold is
			// harvested.
			panel.Context = new MissingCurrencyContext { CurrencyValue = new CurrencyValue(Currency.Gold, 200), Success = () => Upgrades.Instance.StartUpgrade(townHall) };

			// The private button handler is called directly by reflection.
			typeof(GoldHarvestPanel).GetMethod("OnContentButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);

			// Started; two hours on, its minute of work is over.
			Assert.True(RunUntil(() => townHall.Completed, 10));
			// The 300 held plus the 200 harvested pay the town hall's 500, leaving 0, and the gems
			// are untouched.
			Assert.Equal(0, Currencies.Get(Currency.Gold));
			Assert.Equal(gems, Currencies.Get(Currency.Gems));
		}
	}
}
