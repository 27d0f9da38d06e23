/*
 * Drives the meta-game services end to end. Each test calls Start, which resets the engine, boots
 * the player against a GameServer.Server and waits until login, local pushes and scene loading are
 * done. The test then acts through the services and waits with Until for their asynchronous
 * results. Server-side data is arranged by adding offers or promo codes to the returned server.
 * The tests share static engine state, so the class sits in the Engine collection, which xUnit
 * runs one test at a time, and Dispose stops the server after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using UnityEngine;
using Xunit;
using Boot = global::Player.Boot;

namespace Brimedor.Tests
{
	/// <summary>
	/// Each job of the meta-game services, through the game's own service, after the Player's boot
	/// has logged in against the server stand-in.
	/// </summary>
	[Collection("Engine")]
	public class ServiceTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance per test, so each test saves to a fresh temp folder. Stop and
		/// Start within one test keep the same folder, which is what lets settings survive a
		/// restart.
		/// </summary>
		readonly string persistentDataPath = Path.Combine(Path.GetTempPath(), "BrimedorServiceTest-" + Guid.NewGuid());
		/// <summary>
		/// Set by Start and null until then; Dispose uses that to skip stopping.
		/// </summary>
		GameServer.Server server;

		void Start()
		{
			EngineHost.Reset();
			server = Boot.Start(Boot.FindDataPath(), persistentDataPath);
			// Scene loads must not be cut off by the next reset: the boot ends in the village.
			Until(() => LoginServer.LoggedIn && LocalPushService.HasInstance() && LocalPushService.Instance.Initialized && !Loading.IsLoading);
		}

		void Stop()
		{
			server.Stop();
			EngineHost.Reset();
			// A new process starts in the first language.
			Localization.Instance.SelectLanguage(0);
		}

		public void Dispose()
		{
			if (server != null)
				Stop();
		}

		static void Until(Func<bool> done)
		{
			// Boot.Run is given 30 and the condition. The assertion afterwards turns a condition
			// that never came true into a failure instead of letting the test go on.
			Boot.Run(30, done);
			Assert.True(done());
		}

		static List<Offer> Find(LocationType location)
		{
			List<Offer> found = null;
			// Find answers through a callback, so the list is read only after Until sees it
			// arrive.
			Offers.Instance.Find(location, list => found = list);
			Until(() => found != null);
			return found;
		}

		[Fact]
		public void UpgradeStartsSpeedsUpWithGemsAndIsCollected()
		{
			Start();
			Upgrade townHall = Upgrades.Instance.Upgrade("TownHall");
			int level = townHall.Level, gold = Currencies.Get(Currency.Gold), gems = Currencies.Get(Currency.Gems);
			Assert.True(Upgrades.Instance.CanUpgrade(townHall));
			// The first town hall upgrade costs 500 gold, taken when the upgrade starts.
			Assert.Equal(new CurrencyValue(Currency.Gold, 500), Upgrades.Instance.UpgradeCost(townHall));

			Upgrades.Instance.StartUpgrade(townHall);
			Until(() => townHall.Started);
			Assert.Equal(gold - 500, Currencies.Get(Currency.Gold));
			int cost = Upgrades.Instance.UpgradeSpeedupCost(townHall).Value;
			Assert.True(cost > 0 && Upgrades.Instance.CanAffordToSpeedUp(townHall));

			bool collected = false;
			// A gems speed-up finishes and collects in one step: the level rises by one, the
			// upgrade is neither started nor completed, and the gems drop by exactly the quoted
			// cost.
			Upgrades.Instance.SpeedupUpgrade(townHall, () => collected = true);
			Until(() => collected);
			Assert.Equal(level + 1, townHall.Level);
			Assert.False(townHall.Started || townHall.Completed);
			Assert.Equal(gems - cost, Currencies.Get(Currency.Gems));
		}

		[Fact]
		public void CurrencyIsSpentAndWhatCannotBeAffordedIsRefused()
		{
			Start();
			int gold = Currencies.Get(Currency.Gold);
			Assert.False(Currencies.Has(Currency.Gold, gold + 1));
			Assert.False(new CurrencyValue(Currency.Gold, gold + 1).CanAfford());
			// The None value counts as affordable.
			Assert.True(CurrencyValue.None.CanAfford());

			var golds = new List<int>();
			Action<Currency, int> changed = (currency, amount) => { if (currency == Currency.Gold) golds.Add(amount); };
			// The event is static, so the handler is removed in finally; otherwise it would keep
			// firing into later tests.
			Currencies.CurrencyChanged += changed;
			try
			{
				// More than the player's gems could make up.
				Currencies.Remove(Currency.Gold, gold + 100000);
				// Only this removal may report a change, so golds must end holding the single
				// value gold minus 100.
				Currencies.Remove(Currency.Gold, 100);
				Until(() => golds.Count > 0);
				// One more run with a condition that never holds gives any late notice of the
				// refused removal time to appear.
				Boot.Run(1, () => false);
			}
			finally
			{
				Currencies.CurrencyChanged -= changed;
			}
			Assert.Equal(new[] { gold - 100 }, golds);
			Assert.Equal(gold - 100, Currencies.Get(Currency.Gold));
		}

		[Fact]
		public void AchievementLevelIsCollected()
		{
			Start();
			Achievements.Achievement barracks = Achievements.Get("UpgradeBarracks");
			Assert.True(barracks.Collectable);
			Assert.True(Achievements.IsCollectable("UpgradeBarracks", 1));
			Assert.Equal(0, Achievements.CollectedAchievementLevelCount);
			int gold = Currencies.Get(Currency.Gold);

			AchievementLevelRule collectedLevel = null;
			bool done = false;
			Action<AchievementLevelRule> collected = rule => collectedLevel = rule;
			Achievements.Collected += collected;
			try
			{
				// Collect reports both through the static Collected event and through its own
				// callback; the test waits on the callback.
				Achievements.Instance.Collect(barracks, () => done = true);
				Until(() => done);
			}
			finally
			{
				Achievements.Collected -= collected;
			}
			Assert.Equal(1, barracks.CollectedLevel);
			Assert.True(Achievements.IsCollected("UpgradeBarracks", 1));
			Assert.False(barracks.Collectable);
			Assert.Equal(1, Achievements.CollectedAchievementLevelCount);
			Assert.NotNull(collectedLevel);
			// Collecting the first level pays 50 gold.
			Assert.Equal(gold + 50, Currencies.Get(Currency.Gold));
		}

		[Fact]
		public void DailyGemsAreCollected()
		{
			Start();
			// The offer is added on the server before the first Find. Its content is 5 gems a day
			// for 30 days, bought for 100 gold.
			server.Offers.Add(new DbOffer { _id = "daily", Name = "Default", Currency = Currency.Gold, Amount = 100, Location = "GemShop",
				Content = new DbOfferContent { DailyGemsAmount = 5, DailyGemsDays = 30 } });
			Assert.False(DailyGems.Collectable);
			Offer offer = Find(LocationType.GemShop).Single();
			Assert.True(offer.Special);
			Offers.Purchase(offer);
			Until(() => DailyGems.Collectable);
			Assert.Equal(5, DailyGems.Amount);

			int gems = Currencies.Get(Currency.Gems);
			bool collected = false;
			Action onCollected = () => collected = true;
			DailyGems.DailyGemsCollected += onCollected;
			try
			{
				DailyGems.Collect();
				Until(() => collected);
			}
			finally
			{
				DailyGems.DailyGemsCollected -= onCollected;
			}
			Assert.Equal(gems + 5, Currencies.Get(Currency.Gems));
			Assert.False(DailyGems.Collectable);
		}

		[Fact]
		public void OfferIsBoughtForGoldAndPremiumOfferIsPaidOnlyWhenTheStoreApproves()
		{
			Start();
			server.Offers.Add(new DbOffer { _id = "supply", Name = "SupplyPack", Currency = Currency.Gold, Amount = 100, Location = "Village",
				Content = new DbOfferContent { Currency = Currency.Supply, Amount = 50 } });
			server.Offers.Add(new DbOffer { _id = "gems", Name = "GemPackSmall", ProductId = "gems_small", Location = "Village",
				Content = new DbOfferContent { Currency = Currency.Gems, Amount = 100 } });
			List<Offer> offers = Find(LocationType.Village);
			// Exactly one of the two offers must be premium and the other not.
			Offer supply = offers.Single(o => !o.Premium), premium = offers.Single(o => o.Premium);
			int gold = Currencies.Get(Currency.Gold), supplies = Currencies.Get(Currency.Supply), gems = Currencies.Get(Currency.Gems);

			bool bought = false;
			Offers.Purchase(supply, () => bought = true);
			Until(() => bought);
			Assert.Equal(gold - 100, Currencies.Get(Currency.Gold));
			Assert.Equal(supplies + 50, Currencies.Get(Currency.Supply));

			// The premium offer is bought only once its store price has loaded, shown by a
			// non-empty price string.
			Until(() => premium.RealMoneyPrice != string.Empty);
			bool paid = false;
			Action complete = () => paid = true;
			RealMoneyStore.PurchaseComplete += complete;
			try
			{
				Offers.Purchase(premium);
				// Without approval, the purchase must neither complete nor add gems, even after an
				// extra run.
				Boot.Run(1, () => false);
				Assert.False(paid);
				Assert.Equal(gems, Currencies.Get(Currency.Gems));

				// This test's own call approves one purchase: the server checks the store's signature.
				UnityEngine.Purchasing.StandardPurchasingModule.TestStoreApprovesPurchases = true;
				Offers.Purchase(premium);
				Until(() => paid);
				Until(() => Currencies.Get(Currency.Gems) == gems + 100);
			}
			finally
			{
				// The approval flag is static, so it is cleared in finally for the tests that
				// follow.
				UnityEngine.Purchasing.StandardPurchasingModule.TestStoreApprovesPurchases = false;
				RealMoneyStore.PurchaseComplete -= complete;
			}
		}

		[Fact]
		public void PromoCodeIsClaimedOnce()
		{
			Start();
			server.AddPromoCode("TROLLS", new PromoCodeResponse { Gold = 100 });
			int gold = GameProgress.Instance.Gold.Value;
			PromoCodeResponse claimed = null;
			string error = null;
			PromoCodeService promo = PromoCodeService.Instance;
			promo.Success += response => claimed = response;
			promo.Error += e => error = e;

			promo.UnlockPromoCode("TROLLS");
			// Waiting for IsBusy to clear as well keeps the second claim from starting while the
			// first is still in flight.
			Until(() => claimed != null && !promo.IsBusy);
			Assert.Equal(gold + 100, GameProgress.Instance.Gold.Value);

			promo.UnlockPromoCode("TROLLS");
			// The second claim of the same code must end in an error and leave the gold where the
			// first claim put it.
			Until(() => error != null && !promo.IsBusy);
			Assert.Equal(gold + 100, GameProgress.Instance.Gold.Value);
		}

		[Fact]
		public void LeagueIsJoinedPlayedAndItsRewardCollected()
		{
			Start();
			League.Instance.Join();
			// Both the client's group and the account's copy must be present before stage data is
			// read from the account.
			Until(() => League.Instance.Group != null && LoginServer.Instance.Account.LeagueGroup != null);
			DbLeagueStage stage = LoginServer.Instance.Account.LeagueGroup.Stages[0];
			Assert.Equal(0, League.Instance.Players.Single(p => p.Me).LeaguePoints);

			// The level LeagueSelection generates for the stage.
			var rule = new LevelRule { Name = "LeagueStage", PowerLevel = stage.PowerLevel, Templates = new List<string> { "Forest", "League" }, Type = LevelType.League };
			League.Instance.Play(Templates.Instance.GenerateLevel(rule, stage.Seed), 0);
			// Play has taken effect once the login server's stage carries the stage's power level
			// and the main state machine is in ArmySelection.
			Until(() => LoginServer.Stage.PowerLevel == stage.PowerLevel && FSMService.CurrentState("MainFSM").Name == "ArmySelection");

			// What the stage reports when it starts and when it is won.
			int tickets = Currencies.Get(Currency.Tickets);
			bool started = false;
			LoginServer.Execute("Stage/Start", ServerRequest.Default, response => started = true);
			Until(() => started);
			Assert.Equal(tickets - 1, Currencies.Get(Currency.Tickets));
			LoginServer.Execute("Stage/End", new EndStageRequest { Stars = 3 });
			// Winning with 3 stars from a start of 0 must yield exactly the stage's league points.
			Until(() => League.Instance.Players.Single(p => p.Me).LeaguePoints == stage.LeaguePoints);

			// The week is over: the server's group (it has no clock to set) finishes now.
			((DbLeagueGroup)typeof(GameServer.Server).GetField("group", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server)).FinishAt = DateTime.UtcNow;
			string finished = League.Instance.Group._id;
			int gems = Currencies.Get(Currency.Gems);
			League.Instance.CollectLeagueRewards();
			// Collecting moves the player to a new group, seen as a changed id, and pays 50 gems.
			Until(() => League.Instance.Group._id != finished);
			Assert.Equal(gems + 50, Currencies.Get(Currency.Gems));
		}

		[Fact]
		public void LocalPushesAreScheduledOnPauseAndCancelledOnResume()
		{
			Start();
			LocalSettings.Instance.SetPushEnabled(PushType.CollectUpgrade, true);
			Assert.Empty(Prime31.EtceteraAndroid.scheduledNotifications);

			// SendMessage calls the service's OnApplicationPause: true schedules the pushes and
			// false cancels them all.
			LocalPushService.Instance.SendMessage("OnApplicationPause", true);
			Assert.NotEmpty(Prime31.EtceteraAndroid.scheduledNotifications);
			Assert.Contains(Prime31.EtceteraAndroid.scheduledNotifications.Values, n => n.secondsFromNow > 0);

			LocalPushService.Instance.SendMessage("OnApplicationPause", false);
			Assert.Empty(Prime31.EtceteraAndroid.scheduledNotifications);
		}

		[Fact]
		public void SettingsAreFoundAfterRestart()
		{
			Start();
			// The calls SettingsPanel makes for its sliders, push toggles and language dropdown.
			Sound.Instance.SfxVolume = 0f;
			Music.Instance.Volume = 0.5f;
			Sound.Instance.UIVolume = 0.75f;
			// The language is chosen by the index of "French" in the English names list.
			Localization.Instance.SelectLanguage(Localization.Instance.EnglishLanguageNames.IndexOf("French"));
			Assert.Equal(Language.French, Localization.Instance.SelectedLanguage);

			// Saved before any push type was read.
			Stop();
			Start();
			// A push toggle set after the first restart must also be saved, while a type never set
			// stays off.
			LocalSettings.Instance.SetPushEnabled(PushType.HarvestGold, true);
			Stop();
			Start();

			Assert.Equal(0f, LocalSettings.Instance.SfxVolume);
			Assert.Equal(0.5f, Music.Instance.Volume);
			Assert.Equal(0.75f, LocalSettings.Instance.UIVolume);
			Assert.True(LocalSettings.Instance.IsPushEnabled(PushType.HarvestGold));
			Assert.False(LocalSettings.Instance.IsPushEnabled(PushType.HarvestGems));
			Assert.Equal(Language.French, Localization.Instance.SelectedLanguage);
		}

		/// <summary>The next login loads the server's copy of the save game, once its uploads have had time to go out.</summary>
		static void LogInAgain()
		{
			// Running the full 120 with a condition that never holds lets pending uploads finish
			// before the login restarts.
			EngineHost.RunUntil(() => false, 120);
			// LoginPlayer is a coroutine, so it is started on the login server, and the test waits
			// for LoggedIn.
			LoginServer.Instance.StartCoroutine(LoginServer.Instance.LoginPlayer());
			Until(() => LoginServer.LoggedIn);
		}

		[Fact]
		public void ChosenArmyAndWonExperienceAreInTheSaveGameOfTheNextLogin()
		{
			Start();
			// The level as the army selection opens it; the new army's own save goes out first.
			GeneratedLevel level = Templates.Instance.GenerateLevel(Rules.Levels["Forest1_2"], 0);
			Stage.Instance.UpdateGeneratedLevel(level);
			// The full 120 passes here too, so the level update's save is sent before the army
			// changes.
			EngineHost.RunUntil(() => false, 120);
			List<string> units = Army.ArmyService.FindCurrentArmyData.Units;
			// The unit from slot 1 is selected into slot 0.
			Army.ArmyService.Instance.Select(0, Upgrades.UpgradeRule(units[1]), UpgradeType.Unit);
			// A copy is kept so the later comparison is against the army as chosen before the
			// login.
			units = new List<string>(units);
			LogInAgain();
			// The army selection opens the level again.
			Stage.Instance.UpdateGeneratedLevel(level);
			Assert.Equal(units, Army.ArmyService.FindCurrentArmyData.Units);

			// What LevelVictory raises after the victory effect.
			Stage.NotifyLevelEnded(LevelEndType.Victory);
			LogInAgain();
			// After the login, experience must equal exactly one LevelWon award from the settings.
			Assert.Equal(Rules.Settings.Experience[ExperienceEventType.LevelWon], Experience.XP);
		}

		[Fact]
		public void GoldMinePushIsScheduledForTheGoldMinesOnly()
		{
			Start();
			LocalSettings.Instance.SetPushEnabled(PushType.HarvestGold, true);
			LocalSettings.Instance.SetPushEnabled(PushType.HarvestSupply, false);
			LocalPushService.Instance.SendMessage("OnApplicationPause", true);
			// Scheduled pushes are read into a list before resuming, since resuming empties the
			// scheduled set.
			List<string> pushes = Prime31.EtceteraAndroid.scheduledNotifications.Values.Select(n => n.extraData).ToList();
			LocalPushService.Instance.SendMessage("OnApplicationPause", false);
			Assert.Contains(pushes, p => p.Contains("GoldMine"));
			Assert.DoesNotContain(pushes, p => p.Contains("SupplyFarm"));
		}

		[Fact]
		public void TownHallLevelReadsRightDuringItsUpgrade()
		{
			Start();
			Upgrade townHall = Upgrades.Instance.Upgrade("TownHall");
			Upgrades.Instance.StartUpgrade(townHall);
			Until(() => townHall.Started);
			// While the first town hall upgrade runs, its level still reads 1.
			Assert.Equal(1, BuildingService.Instance.TownHallLevel);
		}

		[Fact]
		public void DebugCheatsTabListsItsCheatsAndClearsTheProgress()
		{
			Start();
			Levels.Complete("Forest1_1", 3);
			Assert.True(Levels.IsCompleted("Forest1_1"));
			// The Cheats tab as the Debug scene holds it: inactive until its tab is selected.
			var tab = new GameObject("Cheats");
			tab.SetActive(false);
			var cheats = tab.AddComponent<Debug.DebugCheatPanel>();
			cheats.Layout = new GameObject("Layout").transform;
			cheats.ButtonPrefab = new GameObject("Button", typeof(UnityEngine.UI.Button));
			cheats.TogglePrefab = new GameObject("Toggle", typeof(UnityEngine.UI.Toggle));
			// The private timeScaleSlider field is filled by reflection with a bare object.
			typeof(Debug.DebugCheatPanel).GetField("timeScaleSlider", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cheats, new GameObject("TimeScale"));
			// Activating, deactivating and activating again must still leave 5 children, so a
			// second activation does not add the cheats twice.
			tab.SetActive(true);
			tab.SetActive(false);
			tab.SetActive(true);
			Assert.Equal(5, cheats.Layout.childCount);
			// The second cheat button clears the progress, so Forest1_1 is no longer completed
			// afterwards.
			cheats.Layout.GetChild(1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.False(Levels.IsCompleted("Forest1_1"));
		}

		[Fact]
		public void UnknownDebugSettingIsReadTwice()
		{
			Start();
			Assert.False(Debug.DebugPopup.GetValue<bool>("NoSuchSetting"));
			// A second read of the unknown setting must also give false.
			Assert.False(Debug.DebugPopup.GetValue<bool>("NoSuchSetting"));
		}

		[Fact]
		public void StartLogsNoFlurryError()
		{
			TextWriter console = Console.Error;
			var errors = new StringWriter();
			Console.SetError(errors);
			try
			{
				Start();
			}
			finally
			{
				Console.SetError(console);
			}
			// Only the Flurry key error is searched for; other error output does not fail this
			// test.
			Assert.DoesNotContain("FlurryApiKeyMissing", errors.ToString());
		}

		[Fact]
		public void MissingGoldBoughtForGemsLetsTheUpgradeStart()
		{
			Start();
			Upgrade townHall = Upgrades.Instance.Upgrade("TownHall");
			int gold = Currencies.Get(Currency.Gold);
			// Removing gold minus 300 leaves exactly 300, which is 200 short of the 500 upgrade.
			Currencies.Remove(Currency.Gold, gold - 300);
			Until(() => Currencies.Get(Currency.Gold) == 300);
			int gems = Currencies.Get(Currency.Gems);
			// The gold offer screen's button, with the context the upgrade screen gives it for 500 gold.
			var holder = new GameObject("GoldOffer");
			holder.SetActive(false);
			var panel = holder.AddComponent<Village.GoldOfferPanel>();
			panel.Context = new Village.MissingCurrencyContext { CurrencyValue = new CurrencyValue(Currency.Gold, 200), Success = () => Upgrades.Instance.StartUpgrade(townHall) };

			// OnContentButton is private, so it is invoked by reflection in place of a button
			// click.
			typeof(Village.GoldOfferPanel).GetMethod("OnContentButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);

			Until(() => townHall.Started);
			Assert.Equal(0, Currencies.Get(Currency.Gold));
			// The 200 gold costs GemCost.GoldToGems(200) gems, and the upgrade then spends all 500
			// gold, leaving 0.
			Assert.Equal(gems - GemCost.GoldToGems(200), Currencies.Get(Currency.Gems));
		}
	}
}
