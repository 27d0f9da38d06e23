using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Brimedor.Campaign;
using Brimedor.Village;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Brimedor.Tests
{
	/// <summary>
	/// The village, tutorial and campaign jobs on a booted game talking to the server stand-in.
	/// </summary>
	public class VillageTests : IDisposable
	{
		private readonly GameServer.Server server;

		public VillageTests()
		{
			EngineHost.Reset();
			server = global::Player.Boot.Start(global::Player.Boot.FindDataPath(), Path.Combine(Path.GetTempPath(), "BrimedorVillageTest-" + Guid.NewGuid()));
			Assert.True(RunUntil(() => !Loading.IsLoading && SceneManager.GetSceneByName("Village").isLoaded, 30));
		}

		public void Dispose()
		{
			Clock.UtcNow = DateTime.UtcNow;
			server.Stop();
		}

		/// <summary>
		/// Runs frames at the player's pace until done; the server answers on its own thread.
		/// </summary>
		private static bool RunUntil(Func<bool> done, double seconds)
		{
			global::Player.Boot.Run(seconds, done);
			return done();
		}

		/// <summary>
		/// Whether a screen's load has finished and its state is on; a test waits for the screens it
		/// opens, as a load left half-way holds up every later one.
		/// </summary>
		private static bool Showing(string scene)
		{
			return SceneService.FindScene("Assets/Scenes/" + scene + ".unity").SceneState.State.IsCurrentState;
		}

		[Fact]
		public void TappingAFullMineAddsItsCurrencyAndEmptiesTheMine()
		{
			// The village screen's objects, as its scene holds them. The portal's gizmo belongs to
			// that scene too, so the campaign entity is left out.
			Rules.VillageEntities.Remove("Forest");
			var panel = new GameObject("Village", typeof(RectTransform)).AddComponent<VillageEntityPanel>();
			typeof(VillageEntityPanel).GetField("content", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, panel.transform);
			Object.Instantiate(Resources.Load<GameObject>("Prefabs/HarvestingEffects"));
			Assert.True(RunUntil(() => panel.Initialized, 10));
			var mine = (VillageBuildingEntity)panel.VillageEntities.Find(entity => entity.Name == "GoldMine1");

			// Two hours on, the mine is full; the server shares the game's clock.
			Clock.UtcNow = DateTime.UtcNow.AddHours(2);
			int capacity = BuildingService.LevelRule(mine.Upgrade).CurrencyCapacity;
			Assert.Equal(capacity, mine.Upgrade.HarvestAmount.Value);
			int gold = Currencies.Get(Currency.Gold);

			mine.Settings.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Currencies.Get(Currency.Gold) == gold + capacity, 10));
			Clock.UtcNow = DateTime.UtcNow;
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

			Assert.Equal("Second", Tutorials.CurrentTutorial.Name);
			Assert.Equal("GUIDE_Second", Guide.Context.Rule.Textkey);
			Assert.True(RunUntil(() => Showing("Guide"), 10));
		}

		private static void AddGuideTutorial(string name, int sortOrder, params TutorialConditionRule[] conditions)
		{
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
			Levels.Complete("Tutorial1_1", 3);
			var level = Levels.AllLevels(new List<LevelRule> { Levels.Get("Forest1_1") })[0];
			Assert.True(level.Available);
			var button = Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelButton")).GetComponent<LevelButton>();
			button.Level = level;
			button.UpdateLayout();
			DbStage before = LoginServer.Stage;

			button.Button.Button.onClick.Invoke();

			Assert.True(RunUntil(() => Stage.HasInstance() && Stage.Instance.GeneratedLevel != null, 10));
			// The server's answer to the selection.
			Assert.NotSame(before, LoginServer.Stage);
			Assert.Equal(level.LevelRule.PowerLevel, LoginServer.Stage.PowerLevel);
			Assert.Equal("Forest1_1", Stage.Instance.GeneratedLevel.LevelRule.Name);
			Assert.True(RunUntil(() => Showing("ArmySelection"), 10));
		}

		[Fact]
		public void AGoldShopEntryBuysItsOffer()
		{
			server.Offers.Add(new DbOffer { _id = "gold", Name = "GoldPack", Currency = Currency.Gems, Amount = 5, Location = "GoldShop",
				Content = new DbOfferContent { Currency = Currency.Gold, Amount = 100 } });
			List<Offer> offers = null;
			Offers.Instance.Find(LocationType.GoldShop, found => offers = found);
			Assert.True(RunUntil(() => offers != null, 10));
			// The shop with its scene state, and the entry's objects as its entry prefab holds them; the
			// entry's icon is not in the registry.
			var shop = new GameObject("GoldShop");
			shop.SetActive(false);
			typeof(AbstractStateSingleton<Village.Shop.GoldShopPanel>).GetField("scene", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(shop.AddComponent<Village.Shop.GoldShopPanel>(), Resources.Load<SceneState>("SceneStates/GoldShop"));
			shop.SetActive(true);
			var entry = new GameObject("GoldShopEntry").AddComponent<Village.UI.GoldShopEntry>();
			Action<string, object> set = (name, value) => typeof(Village.UI.GoldShopEntry).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entry, value);
			set("title", new GameObject("Title").AddComponent<Polyglot.LocalizedText>());
			set("text", new GameObject("Text").AddComponent<Polyglot.LocalizedText>());
			set("image", new GameObject("Image").AddComponent<UnityEngine.UI.Image>());
			set("cost", new GameObject("Cost").AddComponent<IntLabel>());
			var button = new GameObject("Button").AddComponent<UnityEngine.UI.Button>();
			set("button", new ButtonContent { Button = button });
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
			Clock.UtcNow = DateTime.UtcNow.AddHours(1);

			Harvest.Instance.HarvestUpgrade(Upgrades.Instance.Upgrade("GoldMine1"));

			Assert.True(RunUntil(() => Showing("BannerPopup"), 10));
		}

		[Fact]
		public void HarvestAllThenTheRetriedUpgradeStarts()
		{
			Upgrade townHall = Upgrades.Instance.Upgrade("TownHall");
			int gold = Currencies.Get(Currency.Gold), gems = Currencies.Get(Currency.Gems);
			Currencies.Remove(Currency.Gold, gold - 300);
			Assert.True(RunUntil(() => Currencies.Get(Currency.Gold) == 300, 10));
			// Two hours on, the mine holds the 200 gold that the town hall's 500 lack.
			Clock.UtcNow = DateTime.UtcNow.AddHours(2);
			Assert.Equal(200, Harvest.Instance.CanHarvest(Currency.Gold));
			// The gold harvest screen's button, with the context the upgrade screen gives it.
			var holder = new GameObject("GoldHarvest");
			holder.SetActive(false);
			var panel = holder.AddComponent<GoldHarvestPanel>();
			panel.Context = new MissingCurrencyContext { CurrencyValue = new CurrencyValue(Currency.Gold, 200), Success = () => Upgrades.Instance.StartUpgrade(townHall) };

			typeof(GoldHarvestPanel).GetMethod("OnContentButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);

			// Started; two hours on, its minute of work is over.
			Assert.True(RunUntil(() => townHall.Completed, 10));
			Assert.Equal(0, Currencies.Get(Currency.Gold));
			Assert.Equal(gems, Currencies.Get(Currency.Gems));
		}
	}
}
