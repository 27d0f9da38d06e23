/*
 * Ways the share dialog may be shown: automatic, native, web or feed.
 */
namespace Facebook.Unity
{
	public enum ShareDialogMode
	{
		AUTOMATIC,
		NATIVE,
		WEB,
		FEED
	}
}
