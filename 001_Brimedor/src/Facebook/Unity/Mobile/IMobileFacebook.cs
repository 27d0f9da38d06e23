/*
 * Mobile Facebook interface adding a settable share dialog mode, deferred app link fetching and
 * app invites through callbacks.
 */
using System;

namespace Facebook.Unity.Mobile
{
	internal interface IMobileFacebook : IFacebook
	{
		ShareDialogMode ShareDialogMode
		{
			get;
			set;
		}

		void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);

		void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback);
	}
}
