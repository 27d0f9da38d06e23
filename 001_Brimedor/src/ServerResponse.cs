/*
 * Reply shapes deserialized from the game server. AccountResponse answers login and social
 * linking, and PlayerResponse answers every player update. LoginServer applies each non-null or
 * non-empty part of a PlayerResponse. The remaining classes are records held inside these replies.
 * DbOfferContent and DbOffer add computed values on top of the stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using UpdateLayout;

public class ServerResponse
{

	//Constructors
	public ServerResponse () {
	
	}

}

public class AccountResponse : ServerResponse
{
	public List<DbPlayer> Accounts;

	/// <summary>
	/// Server time; LoginServer copies it into Clock.UtcNow at login.
	/// </summary>
	public DateTime Time;

	/// <summary>
	/// Parsed with System.Version, so it must be text such as "1.2.3".
	/// </summary>
	public string RequiredClientVersion;

	public string[] AssetBundles;
}

public class PlayerHarvest
{
	public TrollsModel.Rules.Currency currency;

	public int amount;
}

public class DbStage
{
	public int PowerLevel { get; set; }

	public int SupplyCost;
}

public class DbStageReward
{
	public int GoldReward;
	public int GemReward;
	public int SupplyReward;

	public override string ToString()
	{
		// Gold 10, Gems 2 and Supply 5 render as "Gold: 10, Gems:2, Supply:5", with spacing
		// exactly as written.
		return string.Concat("Gold: ", GoldReward, ", Gems:", GemReward, ", Supply:", SupplyReward);
	}
}

public class DbOfferUpgrade
{
	public int _id;

	public int Level;

	public int GemValue;
}

public class DbOfferContent
{
	public TrollsModel.Rules.Currency Currency { get; set; }

	public int Amount { get; set; }

	public int CurrencyGemValue { get; set; }

	/// <summary>
	/// Built fresh on each read from Currency and Amount, so it never holds its own state.
	/// </summary>
	public CurrencyValue CurrencyValue
	{
		get { return new CurrencyValue(Currency, Amount); }
	}

	public int DailyGemsDays { get; set; }

	public int DailyGemsAmount { get; set; }

	public List<DbOfferUpgrade> Upgrades { get; set; }

	public bool Worker { get; set; }

	public int WorkerGemValue { get; set; }

	/// <summary>
	/// Adds WorkerGemValue whether or not Worker is set. Worker 50, currency 20 and upgrades 10 and
	/// 15 give 95; daily gems are not counted. A null upgrade list counts as 0.
	/// </summary>
	public int TotalGemValue
	{
		get
		{
			return WorkerGemValue + CurrencyGemValue + (Upgrades != null ? Upgrades.Sum(upgrade => upgrade.GemValue) : 0);
		}
	}
}

public class DbOffer
{
	public string _id { get; set; }
	
	public string Name { get; set; }
	
	public TrollsModel.Rules.Currency Currency { get; set; }
	
	public int Amount { get; set; }

	public string ProductId { get; set; }

	/// <summary>
	/// An offer counts as premium exactly when it has a store product id.
	/// </summary>
	public bool Premium
	{
		get { return !string.IsNullOrEmpty(ProductId); }
	}

	public DbOfferContent Content { get; set; }

	public string Location { get; set; }

	public float Rebate { get; set; }
}

public class PlayerResponse : ServerResponse
{
	public List<DbUpgrade> Upgrades { get; set; }

	public List<ServerCurrency> Currencies { get; set; }

	/// <summary>
	/// None means no server message; LoginServer then shows no banner.
	/// </summary>
	public PlayerResponseCode Message { get; set; }

	public PlayerHarvest Harvest { get; set; }

	public List<DbAchievement> Achievements { get; set; }

	public DbStage Stage { get; set; }

	public DbStageReward StageReward { get; set; }

	/// <summary>
	/// LoginServer applies this only when it is greater than 1.
	/// </summary>
	public int Workers { get; set; }

	public DbEvent Event { get; set; }

	public DbPlayerLeagueGroup PlayerLeagueGroup { get; set; }

	public DbLeagueGroup LeagueGroup { get; set; }

	public DbDailyGems DailyGems { get; set; }
}
