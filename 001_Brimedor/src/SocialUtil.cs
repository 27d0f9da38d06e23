/*
 * Exposes the local player's identity on Facebook and Google Play Games as strings, using an empty
 * string when no player info is available; the App Store and Game Center properties make no
 * lookup.
 */
using Facebook.Unity;

public static class SocialUtil
{
	public static string FacebookId
	{
		get
		{
            // Only an initialized SDK with a logged-in user is asked for its current token;
            // otherwise the result is empty.
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                if (token != null)
                {
                    string uid = token.UserId;
                    // A null user id becomes an empty string.
                    return string.IsNullOrEmpty(uid) ? string.Empty : uid;
                }
                return string.Empty;
            }
            return string.Empty;
		}
	}
	
	public static string AppStoreId
	{
		get{
			return string.Empty;
		}
	}
	
	public static string GameCenterId
	{
		get{
			return string.Empty;
		}
	}
	
	public static string GameCenterName
	{
		get{
            return string.Empty;
		}
	}
	
	public static string PlayGamesId
	{
		get{
			Prime31.GPGPlayerInfo Info = Prime31.PlayGameServices.getLocalPlayerInfo ();
			// An empty string stands in only for missing player info; the playerId field is
			// returned as it is.
			return null != Info ? Info.playerId : string.Empty;
		}
	}
	
	public static string PlayGamesName
	{
		get{
			Prime31.GPGPlayerInfo Info = Prime31.PlayGameServices.getLocalPlayerInfo ();
			return null != Info ? Info.name : string.Empty;
		}
	}
}
