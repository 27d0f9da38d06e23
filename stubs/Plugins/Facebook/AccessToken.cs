// Stand-in for the Facebook Unity SDK's AccessToken: no sign-in, so there is no current token.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
	}
}
