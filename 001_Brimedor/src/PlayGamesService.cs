/*
 * Connects Google Play Games sign-in events from Prime31's GPGManager to the login server and
 * analytics. Start subscribes to the success, failure and sign-out events, then waits one frame at
 * a time until LoginServer reports a login, and only then attempts silent authentication. Login
 * and Logout start interactive sign-in and sign-out. A success links the Play Games account and a
 * sign-out unlinks it, and both are logged to analytics.
 */
using System.Collections;
using JetBrains.Annotations;
using Prime31;

public class PlayGamesService : Singleton<PlayGamesService>
{
	/// <summary>
	/// Becomes true after a sign-in success or a sign-out, never after a failure, and nothing in
	/// this class resets it.
	/// </summary>
	public static bool AuthenticationResponseReceived { get; private set; }

    [UsedImplicitly]
    IEnumerator Start()
    {
        GPGManager.authenticationSucceededEvent += GpgManagerOnAuthenticationSucceededEvent;
        GPGManager.authenticationFailedEvent += GpgManagerOnAuthenticationFailedEvent;
		GPGManager.userSignedOutEvent += GpgManagerOnUserSignedOutEvent;

        // Yielding null resumes on the next frame, so silent authentication waits until the login
        // server session exists.
        while (!LoginServer.LoggedIn)
        {
            yield return null;
        }

        PlayGameServices.attemptSilentAuthentication();
    }

	void GpgManagerOnUserSignedOutEvent()
	{
		LoginServer.Instance.UnlinkSocialNetwork("PlayGames", SocialUtil.PlayGamesId);
		AuthenticationResponseReceived = true;
		AnalyticsService.LogEvent("Social", "AnalyticsId", AnalyticsService.SocialNetworks.PlayGames);
	}

    public void Login()
    {
        PlayGameServices.authenticate();
    }

    public void Logout()
    {
        PlayGameServices.signOut();
    }

    void GpgManagerOnAuthenticationSucceededEvent(string message)
    {
        LoginServer.Instance.LinkSocialNetwork("PlayGames", SocialUtil.PlayGamesId, SocialUtil.PlayGamesName);
		AuthenticationResponseReceived = true;
		AnalyticsService.LogEvent("Social", "AnalyticsId", AnalyticsService.SocialNetworks.PlayGames);
    }

    void GpgManagerOnAuthenticationFailedEvent(string message)
    {}
}
