// Stand-in for the game's server: one in-memory player on 127.0.0.1, answering the endpoints the game calls with the game's own request and response classes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TrollsModel;
using TrollsModel.Rules;
using UpdateLayout;

namespace GameServer
{
	/// <summary>
	/// Prices, times and rewards come from the game's rules, which the host has loaded; JSON goes
	/// through the client's RestTools settings. A refused request is answered 400 with the reason.
	/// The player is made at the first request.
	/// </summary>
	public class Server
	{
		/// <summary>
		/// The lowest client version that may log in.
		/// </summary>
		public string RequiredClientVersion = "1.0";

		/// <summary>
		/// The rules hold no offer prices or contents, so offers are server data: the host or a test
		/// adds them. There are none by default.
		/// </summary>
		public readonly List<DbOffer> Offers = new List<DbOffer>();

		private readonly Dictionary<string, PromoCodeResponse> promoCodes = new Dictionary<string, PromoCodeResponse>();
		private readonly Random random = new Random();
		private HttpListener listener;
		private DbPlayer player;
		private DbLeagueGroup group;
		private DbStage stage;
		private int leagueStageIndex = -1;

		public string Url { get; private set; }

		/// <summary>
		/// The folder whose files the "rules" asset bundle holds: the rule files of Resources/Rules
		/// unless the host or a test points it elsewhere.
		/// </summary>
		public string RulesBundleFolder = Path.Combine(UnityEngine.Application.dataPath, "Resources", "Rules");

		/// <summary>
		/// The blob folder that the asset bundles are served from.
		/// </summary>
		public string AssetBundleUrl
		{
			get { return Url + "AssetBundles/"; }
		}

		public void Start(int port)
		{
			Url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			listener.Close();
		}

		/// <summary>
		/// Only codes added here (by a test) are known; each can be claimed once.
		/// </summary>
		public void AddPromoCode(string code, PromoCodeResponse response)
		{
			lock (this)
				promoCodes[code] = response;
		}

		private async Task Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				Handle(context);
			}
		}

		private void Handle(HttpListenerContext context)
		{
			if (context.Request.Url.AbsolutePath.StartsWith("/AssetBundles/"))
			{
				ServeAssetBundle(context, context.Request.Url.AbsolutePath.Substring("/AssetBundles/".Length));
				return;
			}
			int status = 200;
			string text;
			try
			{
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				lock (this)
					text = RestTools.ToJson(Answer(context.Request.Url.AbsolutePath.Substring(1), body, context.Request.QueryString));
			}
			catch (Refusal e)
			{
				status = 400;
				text = e.Message;
			}
			catch (Exception e)
			{
				status = 500;
				text = e.ToString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>
		/// A bundle the rules name, in the engine stand-in's bundle format (a zip of its files); the
		/// server knows the files of the "rules" bundle only. Any other is not found.
		/// </summary>
		private void ServeAssetBundle(HttpListenerContext context, string name)
		{
			var bundle = new MemoryStream();
			lock (this)
				if (name == "rules" && Rules.AssetBundles.Values.Any(r => r.AssetBundles.Contains(name)) && Directory.Exists(RulesBundleFolder))
					ZipFile.CreateFromDirectory(RulesBundleFolder, bundle);
			context.Response.StatusCode = bundle.Length > 0 ? 200 : 404;
			context.Response.ContentType = "application/octet-stream";
			bundle.WriteTo(context.Response.OutputStream);
			context.Response.Close();
		}

		private object Answer(string path, string body, NameValueCollection query)
		{
			DateTime now = DateTime.UtcNow;
			DbPlayer me = player ?? (player = NewPlayer(now));
			if (me.DailyGems.Until < now)
				me.DailyGems.Amount = 0;
			var reply = new PlayerResponse();
			switch (path)
			{
				case "LoginPlayer":
				case "ConnectSocialNetwork":
					// One player: every device and social id leads to it.
					return new AccountResponse
					{
						Accounts = new List<DbPlayer> { me },
						Time = now,
						RequiredClientVersion = RequiredClientVersion,
						AssetBundles = Rules.AssetBundles["Default"].AssetBundles
					};
				case "DisconnectSocialNetwork":
					return new ServerResponse();
				case "SetAccountName":
					me.AccountName = me.PlayerName = (string)JObject.Parse(body)["AccountName"];
					if (me.LeagueGroup != null)
						group.Players[me.LeagueGroup.Index].PlayerName = me.PlayerName;
					break;
				case "SetSaveGame":
					me.SaveGame = Read<UploadSaveGameRequest>(body).SaveGame;
					break;
				case "Currencies/Spend":
					var spend = Read<CurrencyRequest>(body);
					Spend((Currency)spend.Id, spend.Amount);
					break;
				case "Achievements/Collect":
					CollectAchievement(Read<AchievementRequest>(body));
					reply.Achievements = me.Achievements;
					break;
				case "Upgrades/Start":
					StartUpgrade(Read<StartUpgradeRequest>(body).UpgradeId, now);
					break;
				case "Upgrades/Collect":
					reply.Event = CollectUpgrade(Read<CollectUpgradeRequest>(body).UpgradeId, now);
					break;
				case "Upgrades/Harvest":
					HarvestUpgrade(Read<UpgradeRequest>(body).UpgradeId, now, reply);
					break;
				case "Offers/Find":
					var find = Read<OfferRequest>(body);
					return Offers.Where(o => o.Location == find.Location && (find.MinimumGems <= 0 || o.Content != null && o.Content.Currency == Currency.Gems && o.Content.Amount >= find.MinimumGems)).ToList();
				case "Offers/Purchase":
					string offerId = Read<PurchaseOfferRequest>(body).Id;
					DbOffer offer = Offers.Find(o => o._id == offerId && !o.Premium) ?? throw new Refusal("Unknown offer");
					Spend(offer.Currency, offer.Amount);
					Grant(offer.Content, now);
					break;
				case "VerifyReceipt/Google":
					// The Google purchase json names the product of a real-money offer and is signed by the
					// store (the billing stand-in's key).
					var purchase = Read<GooglePurchaseRequest>(body);
					string productId = null;
					try
					{
						productId = (string)JObject.Parse(purchase.Receipt ?? "")["productId"];
					}
					catch (JsonException)
					{
					}
					DbOffer bought = Offers.Find(o => o.Premium && o.ProductId == productId);
					if (bought == null || !SignedByStore(purchase))
						throw new Refusal("Receipt not valid");
					Grant(bought.Content, now);
					break;
				case "Daily/CollectGems":
					DbDailyGems daily = me.DailyGems;
					if (daily.Amount <= 0 || daily.CollectAt > now)
						throw new Refusal("No daily gems to collect");
					Wallet(Currency.Gems).Purchased += daily.Amount;
					daily.CollectAt = now.AddDays(1);
					break;
				case "Stage/Select":
					var select = Read<SelectStageRequest>(body);
					if (!Rules.Levels.TryGetValue(select.Name, out LevelRule level))
						throw new Refusal("Unknown stage");
					stage = new DbStage { PowerLevel = select.PowerLevel, SupplyCost = select.Tutorial ? 0 : SupplyCost(level, select.PowerLevel) };
					leagueStageIndex = -1;
					me.CurrentStageName = select.Name;
					reply.Stage = stage;
					break;
				case "Stage/Start":
					if (stage == null)
						throw new Refusal("No stage selected");
					if (leagueStageIndex >= 0)
						Spend(Currency.Tickets, 1);
					else
						Spend(Currency.Supply, stage.SupplyCost);
					break;
				case "Stage/End":
					if (leagueStageIndex >= 0 && Read<EndStageRequest>(body).Stars > 0 && me.LeagueGroup != null && group.FinishAt > now)
					{
						DbLeagueStage[] stages = me.LeagueGroup.Stages;
						group.Players[me.LeagueGroup.Index].LeaguePoints += stages[leagueStageIndex].LeaguePoints;
						stages[leagueStageIndex] = NewLeagueStage(me.LeagueGroup.Tier, leagueStageIndex);
						LeagueReply(reply, now);
					}
					me.CurrentStageSeed = random.Next();
					break;
				case "LeagueGroup/Join":
					if (me.LeagueGroup == null)
						JoinLeague(0, now);
					LeagueReply(reply, now);
					break;
				case "LeagueGroup/Get":
					LeagueReply(reply, now);
					break;
				case "LeagueGroup/PurchaseTicket":
					DbPlayerLeagueGroup buyer = League();
					if (buyer.TicketsPurchased >= group.TicketGemPrices.Length)
						throw new Refusal("No more tickets for sale");
					Spend(Currency.Gems, group.TicketGemPrices[buyer.TicketsPurchased]);
					buyer.TicketsPurchased++;
					Wallet(Currency.Tickets).Purchased++;
					LeagueReply(reply, now);
					break;
				case "LeagueGroup/Reroll":
					DbPlayerLeagueGroup reroll = League();
					// The price that League.RerollGoldCost shows.
					Spend(Currency.Gold, (reroll.Rerolls + 1) * (reroll.Tier + 1) * 10);
					reroll.Rerolls++;
					reroll.Stages = Enumerable.Range(0, 3).Select(i => NewLeagueStage(reroll.Tier, i)).ToArray();
					LeagueReply(reply, now);
					break;
				case "LeagueGroup/Select":
					var choice = Read<SelectLeagueStageRequest>(body);
					stage = new DbStage { PowerLevel = League().Stages[choice.StageIndex].PowerLevel };
					leagueStageIndex = choice.StageIndex;
					me.CurrentStageName = choice.Name;
					reply.Stage = stage;
					break;
				case "LeagueGroup/Collect":
					DbPlayerLeagueGroup finished = League();
					if (group.FinishAt > now)
						throw new Refusal("The league has not finished");
					int rank = group.Players.Count(p => p.LeaguePoints > group.Players[finished.Index].LeaguePoints);
					Wallet(Currency.Gems).Gathered += group.GemRewards[Math.Min(rank, group.GemRewards.Length - 1)];
					// Up to the last tier that the localization table names (LEAGUE_0 to LEAGUE_2).
					JoinLeague(Math.Min(finished.Tier + 1, 2), now);
					LeagueReply(reply, now);
					break;
				case "ClaimCode":
					if (!promoCodes.Remove(query["Code"] ?? "", out PromoCodeResponse claimed))
						throw new Refusal("Unknown code");
					return claimed;
				default:
					throw new Refusal("Unknown endpoint: " + path);
			}
			me.Updated = now;
			reply.Upgrades = me.Upgrades;
			reply.Currencies = me.Currencies;
			reply.Workers = me.Workers;
			reply.DailyGems = me.DailyGems;
			return reply;
		}

		private static T Read<T>(string body)
		{
			return RestTools.JsonToObject<T>(body);
		}

		/// <summary>
		/// Whether the signature is the store's over the purchase json, checked with the store's public key.
		/// </summary>
		private static bool SignedByStore(GooglePurchaseRequest purchase)
		{
			using (RSA store = RSA.Create())
			{
				store.ImportSubjectPublicKeyInfo(UnityEngine.Purchasing.StandardPurchasingModule.TestStorePublicKey, out _);
				try
				{
					return store.VerifyData(Encoding.UTF8.GetBytes(purchase.Receipt ?? ""), Convert.FromBase64String(purchase.Signature ?? ""), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
				}
				catch (FormatException)
				{
					return false;
				}
			}
		}

		private static DbPlayer NewPlayer(DateTime now)
		{
			Dictionary<Currency, int> starting = Rules.Settings.StartingCurrencies ?? new Dictionary<Currency, int>();
			return new DbPlayer
			{
				_id = Guid.NewGuid().ToString("N"),
				AccountName = "Player",
				PlayerName = "Player",
				CurrentStageSeed = new Random().Next(),
				Upgrades = Rules.Upgrades.Values.Where(r => r.StartingLevel > 0).Select(r => new DbUpgrade { _id = r.UpgradeId, Level = r.StartingLevel, HarvestedAt = now }).ToList(),
				// In the order the client keeps them: Gold, Supply, Gems, Tickets.
				Currencies = new[] { Currency.Gold, Currency.Supply, Currency.Gems, Currency.Tickets }
					.Select(c => new ServerCurrency { _id = c, Gathered = starting.TryGetValue(c, out int amount) ? amount : 0 }).ToList(),
				Achievements = new List<DbAchievement>(),
				Workers = 1,
				Created = now,
				Updated = now,
				DailyGems = new DbDailyGems()
			};
		}

		private ServerCurrency Wallet(Currency currency)
		{
			return player.Currencies[(int)currency - 1];
		}

		private void Spend(Currency currency, int amount)
		{
			if (amount == 0)
				return;
			// Gold the player lacks is bought with gems, as GoldOfferPanel offers it.
			int shortfall = currency == Currency.Gold ? amount - Wallet(currency).Amount : 0;
			if (shortfall > 0 && Wallet(Currency.Gems).Amount >= GemCost.GoldToGems(shortfall))
			{
				Wallet(Currency.Gems).Spent += GemCost.GoldToGems(shortfall);
				Wallet(Currency.Gold).Purchased += shortfall;
			}
			if (amount < 0 || Wallet(currency).Amount < amount)
				throw new Refusal("Not enough " + currency);
			Wallet(currency).Spent += amount;
		}

		private void Grant(DbOfferContent content, DateTime now)
		{
			if (content == null)
				return;
			if (content.Currency != Currency.None)
				Wallet(content.Currency).Purchased += content.Amount;
			if (content.DailyGemsAmount > 0)
				player.DailyGems = new DbDailyGems { Amount = content.DailyGemsAmount, CollectAt = now, Until = now.AddDays(content.DailyGemsDays) };
			if (content.Upgrades != null)
				foreach (DbOfferUpgrade offered in content.Upgrades)
					Find((UpgradeId)offered._id).Level = Math.Max(Find((UpgradeId)offered._id).Level, offered.Level);
			if (content.Worker)
				player.Workers++;
		}

		private void CollectAchievement(AchievementRequest request)
		{
			AchievementRule rule = Rules.Achievements.Values.FirstOrDefault(a => a.DbId == request.AchievementId);
			DbAchievement achievement = player.Achievements.Find(a => a._id == request.AchievementId) ?? new DbAchievement { _id = request.AchievementId };
			if (rule == null || achievement.Level != request.CollectedLevel || achievement.Level >= rule.Levels.Count)
				throw new Refusal("Achievement level not collectable");
			AchievementLevelRule reward = rule.Levels[achievement.Level];
			Wallet(Currency.Gems).Gathered += reward.Gems;
			Wallet(Currency.Gold).Gathered += reward.Gold;
			Wallet(Currency.Supply).Gathered += reward.Supply;
			if (!player.Achievements.Contains(achievement))
				player.Achievements.Add(achievement);
			achievement.Level++;
		}

		private DbUpgrade Find(UpgradeId id)
		{
			DbUpgrade upgrade = player.Upgrades.Find(u => u._id == id);
			if (upgrade == null)
				player.Upgrades.Add(upgrade = new DbUpgrade { _id = id, HarvestedAt = DateTime.UtcNow });
			return upgrade;
		}

		private static bool IsBuilding(UpgradeId id)
		{
			return Rules.Upgrades.TryGetValue(id.ToString(), out UpgradeRule rule) && rule.Type == UpgradeType.Building;
		}

		/// <summary>
		/// Costs and time come from the next level's rule; a building needs a free worker.
		/// </summary>
		private void StartUpgrade(UpgradeId id, DateTime now)
		{
			DbUpgrade upgrade = Find(id);
			UpgradeLevelRule next = Upgrades.FindNextUpgradeLevelRule(id.ToString(), upgrade.Level);
			if (upgrade.Started || next == null)
				throw new Refusal("Upgrade cannot start");
			if (!string.IsNullOrEmpty(next.RequiresUpgrade) && player.Upgrades.Where(u => u._id.ToString() == next.RequiresUpgrade).Sum(u => u.Level) < next.RequiresLevel)
				throw new Refusal("Requires " + next.RequiresUpgrade + " level " + next.RequiresLevel);
			if (IsBuilding(id) && player.Upgrades.Count(u => u.Started && IsBuilding(u._id)) >= player.Workers)
				throw new Refusal("No free worker");
			if (next.GemCost > 0)
				Spend(Currency.Gems, next.GemCost);
			else
				Spend(Currency.Gold, next.GoldCost);
			upgrade.Started = true;
			upgrade.CollectableAt = now.AddSeconds(next.UpgradeTime);
		}

		/// <summary>
		/// Collecting early costs the gems GemCost gives for the time left, unless the level's
		/// speed-up is free. The new level raises the upgrades it levels automatically.
		/// </summary>
		private DbEvent CollectUpgrade(UpgradeId id, DateTime now)
		{
			DbUpgrade upgrade = Find(id);
			UpgradeLevelRule next = Upgrades.FindNextUpgradeLevelRule(id.ToString(), upgrade.Level);
			if (!upgrade.Started || next == null)
				throw new Refusal("Nothing to collect");
			DbEvent dbEvent = DbEvent.None;
			if (upgrade.CollectableAt > now)
			{
				Spend(Currency.Gems, next.FreeSpeedup ? 0 : GemCost.SecondsToGems((int)Math.Ceiling((upgrade.CollectableAt - now).TotalSeconds)));
				dbEvent = DbEvent.UpgradeHurried;
			}
			upgrade.Level++;
			upgrade.Started = false;
			upgrade.HarvestedAt = now;
			upgrade.CurrencyAmount = 0;
			if (next.ProvidesAutoUpgrades != null)
				foreach (ProvidedUpgradeRule provided in next.ProvidesAutoUpgrades)
					Find(provided.UpgradeId).Level = Math.Max(Find(provided.UpgradeId).Level, provided.Level);
			return dbEvent;
		}

		/// <summary>
		/// Takes what the mine holds (the client's own reckoning) up to the room left in storage;
		/// the rest stays in the mine.
		/// </summary>
		private void HarvestUpgrade(UpgradeId id, DateTime now, PlayerResponse reply)
		{
			DbUpgrade upgrade = Find(id);
			CurrencyValue amount = new Upgrade(upgrade).HarvestAmount;
			if (amount.Value <= 0)
				return;
			int take = amount.Value;
			if (amount.Type == Currency.Gold || amount.Type == Currency.Supply)
			{
				int room = Math.Max(0, Storage(amount.Type) - Wallet(amount.Type).Amount);
				if (room < take)
				{
					take = room;
					reply.Message = amount.Type == Currency.Gold ? PlayerResponseCode.GoldStorageFull : PlayerResponseCode.SupplyStorageFull;
				}
			}
			Wallet(amount.Type).Gathered += take;
			upgrade.CurrencyAmount = amount.Value - take;
			upgrade.HarvestedAt = now;
			reply.Harvest = new PlayerHarvest { currency = amount.Type, amount = take };
		}

		private int Storage(Currency currency)
		{
			int storage = 0;
			foreach (DbUpgrade upgrade in player.Upgrades)
			{
				BuildingLevelRule rule = upgrade.Level > 0 ? Brimedor.BuildingService.LevelRule(new Upgrade(upgrade)) : null;
				if (rule != null && rule.Storage != null && rule.Storage.TryGetValue(currency, out int amount))
					storage += amount;
			}
			return storage;
		}

		/// <summary>
		/// The cost entry for the highest power level not above the stage's, from the cost rule its
		/// templates name (else "Default").
		/// </summary>
		private static int SupplyCost(LevelRule level, int powerLevel)
		{
			string costName = (level.Templates ?? new List<string>())
				.Select(name => Rules.LevelTemplates.TryGetValue(name, out LevelTemplateRule template) ? template.Cost : null)
				.LastOrDefault(cost => !string.IsNullOrEmpty(cost)) ?? "Default";
			List<LevelCostEntryRule> entries = Rules.LevelCosts[costName].Entries;
			return (entries.Where(e => e.PowerLevel <= powerLevel).OrderBy(e => e.PowerLevel).LastOrDefault() ?? entries[0]).SupplyCost;
		}

		private DbPlayerLeagueGroup League()
		{
			return player.LeagueGroup ?? throw new Refusal("Not in a league");
		}

		/// <summary>
		/// A week-long group of this one player; stages get harder and pay more from first to last.
		/// </summary>
		private void JoinLeague(int tier, DateTime now)
		{
			group = new DbLeagueGroup
			{
				_id = Guid.NewGuid().ToString("N"),
				FinishAt = now.AddDays(7),
				Players = new[] { new DbLeaguePlayer { PlayerName = player.PlayerName } },
				GemRewards = new[] { 50, 20, 5 },
				TicketGemPrices = new[] { 10, 20, 40 }
			};
			player.LeagueGroup = new DbPlayerLeagueGroup
			{
				Id = group._id,
				Tier = tier,
				Stages = Enumerable.Range(0, 3).Select(i => NewLeagueStage(tier, i)).ToArray()
			};
		}

		private DbLeagueStage NewLeagueStage(int tier, int index)
		{
			return new DbLeagueStage { PowerLevel = tier + index + 1, LeaguePoints = 10 * (index + 1), Seed = random.Next() };
		}

		private void LeagueReply(PlayerResponse reply, DateTime now)
		{
			if (player.LeagueGroup == null)
				return;
			group.Finished = group.FinishAt <= now;
			reply.PlayerLeagueGroup = player.LeagueGroup;
			reply.LeagueGroup = group;
		}

		private class Refusal : Exception
		{
			public Refusal(string message) : base(message)
			{
			}
		}
	}
}
