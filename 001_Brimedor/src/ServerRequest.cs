/*
 * Request bodies posted to the game server. Every request derives from ServerRequest, whose
 * PlayerId is read from LoginSettings on each access rather than stored. A request built before
 * login therefore picks up the id that is current when it is serialized. Some types use fields and
 * others use properties, depending on how each is serialized.
 */
using System.Collections.Generic;

public class ServerRequest
{

	/// <summary>
	/// Shared instance for calls that need no data besides PlayerId; because PlayerId is computed,
	/// it never goes stale.
	/// </summary>
	public static readonly ServerRequest Default = new ServerRequest();

	//Constructors
	public ServerRequest ()
	{

	}

	public string PlayerId {get{return LoginSettings.PlayerId;}}
}

public class LeagueServerRequest : ServerRequest
{
	public string LeagueGroupId { get; set; }
}

public class AchievementRequest : ServerRequest
{
	public int AchievementId { get; set; }

	public int CollectedLevel { get; set; }
}

public class GooglePurchaseRequest : ServerRequest {

	//Constructors
	public GooglePurchaseRequest () {

	}

	public string Receipt{get; set;}

	public string Signature{get; set;}
}

public class IOSPurchaseRequest : ServerRequest {

	//Constructors
	public IOSPurchaseRequest () {

	}

	public string Receipt {get;set;}

}

public class CurrencyRequest : ServerRequest
{
	public int Id;

	public int Amount;

}

public class UpgradeRequest : ServerRequest
{
	public TrollsModel.Rules.UpgradeId UpgradeId;

}

/// <summary>
/// Adds gem and gold amounts to the upgrade id inherited from UpgradeRequest.
/// </summary>
public class CollectUpgradeRequest : UpgradeRequest
{

	public int Gems;

	public int Gold;

}

public class PurchaseOfferRequest : ServerRequest {

	//Constructors
	public PurchaseOfferRequest () {

	}

	public string Id;
}

public class StartUpgradeRequest :  UpgradeRequest
{
	/// <summary>
	/// Duration in seconds for the upgrade named by the inherited UpgradeId.
	/// </summary>
	public int Seconds;
}

public class UploadSaveGameRequest : ServerRequest
{
	public string SaveGame;

}

public class SelectStageRequest : ServerRequest
{
	public string Name { get; set; }

	/// <summary>
	/// Reward, PowerLevel and Tutorial are public fields, while Name is a property.
	/// </summary>
	public string Reward;
	public int PowerLevel;
	public bool Tutorial;
}

public class SelectLeagueStageRequest : ServerRequest
{
	public string Name { get; set; }

	public string Reward { get; set; }

	public int StageIndex { get; set; }

}

public class PlayerLoginRequest : ServerRequest
{
	public string FacebookId;
	public string GameCenterId;
	public string PlayGamesId;
	public string ClientVersion;

	public string DevicePlatform { get; set; }

	public string DeviceManufacturer { get; set; }

	public string DeviceModel { get; set; }

	public string DeviceGeneration { get; set; }

	/// <summary>
	/// The login request built in LoginServer never sets this, so it is sent as false.
	/// </summary>
	public bool Editor {get;set;}
}

class LinkSocialNetworkRequest : ServerRequest
{
	public string SocialNetwork;
	public string SocialNetworkId;
	public string SocialNetworkName;
}

class UnlinkSocialNetworkRequest : ServerRequest
{
	public string SocialNetwork;
	public string SocialNetworkId;
}

class SetAccountNameRequest : ServerRequest
{
	public string AccountName;
}

public class OfferRequest : ServerRequest {
	public string Location { get; set; }

	/// <summary>
	/// Minimum gem amount sent with the offer location.
	/// </summary>
	public int MinimumGems { get; set; }
}

public class EndStageRequest : ServerRequest
{
	public List<int> ArmySpells { get; set; }

	public List<int> ArmyUnits { get; set; }

	/// <summary>
	/// Star count, sent together with the unit and spell id lists.
	/// </summary>
	public int Stars { get; set; }
}
