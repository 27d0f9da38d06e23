/*
 * Handles player login, account selection and every server reply that changes player state.
 * LoginPlayer is a coroutine: it resets state, posts the login request, and then stops early on
 * any failure. If the response is good, it selects the single account or waits while the player
 * picks one of several. SelectAccount pushes the chosen account into upgrades, currencies,
 * achievements and the save game. It sets LoggedIn only at the end. Later updates all go through
 * Execute, which routes each reply through OnPlayerUpdateReceived, then raises AccountUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimedor;
using Brimedor.Analytic;
using UpdateLayout;

/// <summary>
/// Login server.
/// </summary>
public class LoginServer : ServiceSingleton<LoginServer>
{
	const string DefaultPlayerName = "Player";

	/// <summary>
	/// Raised after every successful player update, after the caller's own callback.
	/// </summary>
	public static event Action AccountUpdated;

	public static event Action StageRewardUpdated;

	/// <summary>
	/// Raised during login once at least one account came back, before any account is selected.
	/// </summary>
	public static event Action AccountFound;

	public static bool LoggedIn { get; private set; }

	public static Version RequiredVersion { get; private set; }

	public DbPlayer Account { get; private set; }

	public List<DbPlayer> MultipleAccounts { get; private set; }

	/// <summary>
	/// True only with two or more stored accounts; a single account is never kept in
	/// MultipleAccounts.
	/// </summary>
	public bool MultipleAccountsDetected
	{
		get { return MultipleAccounts != null && MultipleAccounts.Count >= 2; }
	}

	public DbDailyGems DailyGems
	{
		get { return Account != null ? Account.DailyGems : null; }
	}

	public static DbStage Stage { get; private set; }

	public static DbStageReward StageReward { get; private set; }

	public static string[] RequiredAssetBundles { get; private set; }

	#region Life Cycle

	/// <summary>
	/// Empty stage objects exist from startup, so readers see non-null values before the first
	/// server reply.
	/// </summary>
	protected override void InitializeService()
	{
		Stage = new DbStage();
		StageReward = new DbStageReward();
	}

	#endregion

	#region Login 

	private PlayerLoginRequest CreatePlayerLoginRequest()
	{
		return new PlayerLoginRequest
		{
			ClientVersion = Brimedor.ClientVersion.CurrentString,
			FacebookId = SocialUtil.FacebookId,
			GameCenterId = SocialUtil.GameCenterId,
			PlayGamesId = SocialUtil.PlayGamesId,
			DevicePlatform = DevicePlatform,
			DeviceManufacturer = DeviceManufacturer,
			DeviceModel = DeviceModel,
			DeviceGeneration = DeviceGeneration
		};
	}

	/// <summary>
	/// Account, MultipleAccounts and LoggedIn are cleared first, so a failed or partial login
	/// leaves no stale account behind.
	/// </summary>
	public IEnumerator LoginPlayer()
	{
		Account = null;
		MultipleAccounts = null;
		LoggedIn = false;
		AccountResponse accountResponse = null;
		string error = string.Empty;

		yield return RestTools.Post<AccountResponse>(RestTools.BaseUrl, "LoginPlayer", CreatePlayerLoginRequest(),
			(err, response) =>
			{
				error = err;
				accountResponse = response;
			});


		// On a transport error or empty reply the coroutine ends with LoggedIn still false.
		if (!string.IsNullOrEmpty(error) || accountResponse == null)
			yield break;

		Clock.UtcNow = accountResponse.Time;
		// A missing bundle list becomes an empty array, so callers can read Length without a null
		// check; the error is only logged.
		RequiredAssetBundles = accountResponse.AssetBundles ?? new string[0];
		if (RequiredAssetBundles.Length == 0)
			Log.Error("Login", ErrorCode.RequiredAssetBundlesMissing, "Server did not send a list of required AssetBundles on login.", null);

		// System.Version throws if the server's string is null or not a version, which aborts the
		// coroutine.
		RequiredVersion = new Version(accountResponse.RequiredClientVersion);

		// An invalid client ends the login after logging the forced-update event, before any
		// account is used.
		if (!Brimedor.ClientVersion.IsValid)
		{
			AnalyticsService.LogEvent("ClientUpdateForced");
			yield break;
		}

		if (accountResponse.Accounts == null || accountResponse.Accounts.Count == 0)
			yield break;

		if (AccountFound != null)
			AccountFound();

		Version currentVersion = Brimedor.ClientVersion.Current;
		AnalyticsService.LogEvent("LoggedIn", "MajorVersion", currentVersion.Major, "MinorVersion", currentVersion.Minor, "BuildVersion", currentVersion.Build, "RuleVersion", Rules.Settings.RuleVersion);

		// With several accounts, the selection scene is opened and the coroutine yields each frame
		// while Account is null. It resumes once SelectAccount assigns one.
		if (accountResponse.Accounts.Count > 1)
		{
			MultipleAccounts = accountResponse.Accounts;
			SelectAccountFromList();
			while (Account == null)
				yield return null;
		}
		else
		{
			MultipleAccounts = null;
			SelectAccount(accountResponse.Accounts[0]);
		}
	}

	private void SelectAccountFromList()
	{
		SceneService.LoadAccountSelection(this, MultipleAccounts, null, null);
	}

	public static string DevicePlatform
	{
		get
		{
			return "Android";
		}
	}

	public static string StorePlatform
	{
		get
		{
			return "Google";
		}
	}

	string DeviceManufacturer
	{
		get
		{
			return Singleton<AndroidModelInfo>.Instance.Manufacturer;
		}
	}

	string DeviceModel
	{
		get
		{
			return Singleton<AndroidModelInfo>.Instance.Model;
		}
	}

	string DeviceGeneration
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Account must be set before the calls that read it below. A save game that fails to load is
	/// logged, but login still completes. LoggedIn becomes true only after every step.
	/// </summary>
	public void SelectAccount(DbPlayer player)
	{
		MultipleAccounts = null;
		Account = player;
		Singleton<League>.Instance.Refresh();
		Upgrades.UpdateFromDb(Account.Upgrades, DbEvent.None);
		Currencies.UpdateCurrencies(Account.Currencies);
		LoginSettings.PlayerId = player._id;
		// Age 0 and a null gender make UpdateUser send only the id.
		AnalyticsService.UpdateUser(player._id, 0, null);
		Singleton<UnityCrashService>.Instance.UpdateUser(player._id);

		try
		{
			Singleton<GameProgress>.Instance.Load(Account.SaveGame);
		}
		catch (Exception e)
		{
			Log.Error("GameServer", ErrorCode.LoginFailed, "Unable to load save game from account: " + e, this);
		}

		Achievements.UpdateFromServer(Account.Achievements, true);

		LoggedIn = true;
	}

	#endregion

	#region Player Name

	/// <summary>
	/// Falls back to "Player" when the service or the account does not exist yet.
	/// </summary>
	public static string AccountName
	{
		get
		{
			if (!LoginServer.HasInstance())
				return LoginServer.DefaultPlayerName;
			LoginServer server = LoginServer.Instance;
			return server.Account != null ? server.Account.AccountName : LoginServer.DefaultPlayerName;
		}
	}

	public static string PlayerName
	{
		get
		{
			if (!LoginServer.HasInstance())
				return LoginServer.DefaultPlayerName;
			LoginServer server = LoginServer.Instance;
			return server.Account != null ? server.Account.PlayerName : LoginServer.DefaultPlayerName;
		}
	}

	#endregion

	#region Social

	public void LinkSocialNetwork(string socialNetwork, string socialNetworkId, string socialNetworkName)
	{
		var request = new LinkSocialNetworkRequest
		{
			SocialNetwork = socialNetwork,
			SocialNetworkId = socialNetworkId,
			SocialNetworkName = socialNetworkName
		};

		RestTools.Post<AccountResponse>("ConnectSocialNetwork", request, OnSocialNetworkLinked);
	}

	public void UnlinkSocialNetwork(string socialNetwork, string socialNetworkId)
	{
		var request = new UnlinkSocialNetworkRequest
		{
			SocialNetwork = socialNetwork,
			SocialNetworkId = socialNetworkId
		};

		RestTools.Post<ServerResponse>("DisconnectSocialNetwork", request, OnSocialNetworkUnlinked);
	}

	/// <summary>
	/// If linking reveals two or more accounts while logged in, the selection scene is shown again.
	/// Otherwise the reply is ignored.
	/// </summary>
	private void OnSocialNetworkLinked(string err, AccountResponse res)
	{
		if (err != null)
			return;

		if (LoggedIn)
		{
			if (res.Accounts.Count >= 2)
			{
				MultipleAccounts = res.Accounts;
				SelectAccountFromList();
			}
		}
	}

	private void OnSocialNetworkUnlinked(string err, ServerResponse res)
	{
		if (err != null)
			return;
	}

	#endregion

	#region Player updates

	/// <summary>
	/// The name is applied locally only in the success callback, after the server accepts it.
	/// </summary>
	public void SetAccountName(string accountName)
	{
		Execute("SetAccountName", new SetAccountNameRequest
		{
			AccountName = accountName
		}, response => Callback(accountName));
	}

	/// <summary>
	/// The argument is the requested name, not a server reply; it is stored as AccountName and
	/// PlayerName only after the server answers without error.
	/// </summary>
	private void Callback(string accountName)
	{
		if (!string.IsNullOrEmpty(accountName))
			Account.AccountName = Account.PlayerName = accountName;
	}

	public void UploadSaveGame(string base64EncodedSaveGame)
	{
		Execute("SetSaveGame", new UploadSaveGameRequest
		{
			SaveGame = base64EncodedSaveGame
		});
	}

	#endregion

	#region Post Functions

	/// <summary>
	/// Every player update goes through OnPlayerUpdateReceived, so a reply's state is applied the
	/// same way whatever the request was.
	/// </summary>
	public static void Execute(string path, object req, Action<PlayerResponse> callback = null)
	{
		RestTools.Post<PlayerResponse>(path, req, (err, response) => OnPlayerUpdateReceived(err, response, callback));
	}

	/// <summary>
	/// Errors and null replies are dropped silently, and then neither the callback nor
	/// AccountUpdated runs. Each part of the reply is applied only when present. DailyGems and the
	/// league group are written into the current Account, so one must be selected first.
	/// </summary>
	public static void OnPlayerUpdateReceived(string err, PlayerResponse response, Action<PlayerResponse> callback = null)
	{
		if (!string.IsNullOrEmpty(err) || response == null)
			return;
		if (response.Upgrades != null && response.Upgrades.Count > 0)
			Upgrades.UpdateFromDb(response.Upgrades, response.Event);
		if (response.Currencies != null && response.Currencies.Count > 0)
			Currencies.UpdateCurrencies(response.Currencies);
		if (response.DailyGems != null)
			LoginServer.Instance.Account.DailyGems = response.DailyGems;

		if (response.Achievements != null && response.Achievements.Count > 0)
			Achievements.UpdateFromServer(response.Achievements, false);

		if (response.Message != PlayerResponseCode.None)
			ProcessServerMessage(response);

		if (response.Stage != null)
			Stage = response.Stage;

		if (response.StageReward != null)
		{
			StageReward = response.StageReward;
			if (StageRewardUpdated != null)
				StageRewardUpdated();
		}

		// Only counts above 1 are applied, so a reply with 0 or 1 leaves the worker count
		// unchanged.
		if (response.Workers > 1)
			Upgrades.UpdateWorkersFromDb(response.Workers);

		if (response.PlayerLeagueGroup != null)
		{
			LoginServer.Instance.Account.LeagueGroup = response.PlayerLeagueGroup;
			// Ticket and finish times are converted to UTC before use, matching the server time
			// copied into Clock at login.
			LoginServer.Instance.Account.LeagueGroup.NextTicketAt = LoginServer.Instance.Account.LeagueGroup.NextTicketAt.ToUniversalTime();
		}

		if (response.LeagueGroup != null)
		{
			response.LeagueGroup.FinishAt = response.LeagueGroup.FinishAt.ToUniversalTime();
			League.Instance.UpdateLeagueGroup(response.LeagueGroup);
		}

		if (callback != null)
			callback(response);
		if (AccountUpdated != null)
			AccountUpdated();
	}

	/// <summary>
	/// Only the two storage-full codes show a banner; any other code is ignored.
	/// </summary>
	private static void ProcessServerMessage(PlayerResponse response)
	{
		switch (response.Message)
		{
			default:
				return;
			case PlayerResponseCode.GoldStorageFull:
				PopupService.Instance.ShowBannerPopup("MAX_RESOURCE_GOLD");
				break;
			case PlayerResponseCode.SupplyStorageFull:
				PopupService.Instance.ShowBannerPopup("MAX_RESOURCE_SUPPLY");
				break;
		}
	}

	#endregion

	/// <summary>
	/// False for an empty name and for "Unknown" or "Player" in any letter case, so the default
	/// fallback never counts as a real name.
	/// </summary>
	public static bool HasPlayerName
	{
		get
		{
			string playerName = PlayerName;
			return !string.IsNullOrEmpty(playerName) && !playerName.Equals("Unknown", StringComparison.OrdinalIgnoreCase) && !playerName.Equals(DefaultPlayerName, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static int Workers
	{
		get { return HasInstance() && Singleton<LoginServer>.Instance.Account != null ? Singleton<LoginServer>.Instance.Account.Workers : 0; }
	}
}
