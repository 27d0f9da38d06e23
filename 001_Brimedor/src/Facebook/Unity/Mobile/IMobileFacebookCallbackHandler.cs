/*
 * Receives mobile deferred app link and app invite completions as message strings.
 */
namespace Facebook.Unity.Mobile
{
	internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
	{
		void OnFetchDeferredAppLinkComplete(string message);

		void OnAppInviteComplete(string message);
	}
}
