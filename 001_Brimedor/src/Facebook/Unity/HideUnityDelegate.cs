/*
 * Callback told, as a boolean flag, whether Unity is being shown.
 */
namespace Facebook.Unity
{
	public delegate void HideUnityDelegate(bool isUnityShown);
}
