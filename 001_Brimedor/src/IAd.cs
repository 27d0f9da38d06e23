using TrollsModel.Ads;

/// <summary>
/// One ad network, as AdService uses it.
/// </summary>
public interface IAd
{
	AdNetwork AdNetwork { get; }
	bool IsSupported { get; }
	bool HasInterstitialCapability { get; }
	bool HasVideoAdsCapability { get; }
	bool HasOfferwallCapability { get; }
	bool IsInterstitialAvailable { get; }
	bool IsVideoAdsAvailable { get; }
	bool IsOfferwallAvailable { get; }
	bool IsInitialized { get; }
	bool HasManagerComponent { get; }
	string ManagerComponentName { get; }

	void Initialize();
	void ShowInterstitialAd(string locationId);
	void ShowVideoAd();
	void ShowOfferwall();
	void RequestGoldReward();
	void _OnApplicationPause(bool isPaused);
	void _OnDestroy();
}
