// Stand-in for the Facebook Unity SDK's internal interfaces that the game's Facebook files extend.
namespace Facebook.Unity
{
	internal interface IFacebook
	{
	}

	internal interface IFacebookCallbackHandler
	{
	}

	public interface IAppInviteResult : IResult
	{
	}
}
