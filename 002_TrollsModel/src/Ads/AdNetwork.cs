/*
 * Ad network identifiers, with Unknown as the default zero value.
 */
namespace TrollsModel.Ads
{
	public enum AdNetwork
	{
		Unknown,
		Chartboost,
		HeyZap,
		Vungle,
		SponsorPay,
		SuperSonicAds,
		AdMob,
		UnityAds,
		UnityEditor
	}
}
