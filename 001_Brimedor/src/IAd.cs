/// <summary>
/// One ad network, as AdService uses it.
/// </summary>
public interface IAd
{
	bool IsInterstitialAvailable { get; }
	bool IsVideoAdsAvailable { get; }
	bool IsOfferwallAvailable { get; }
	bool IsInitialized { get; }

	void Initialize();
	void ShowInterstitialAd(string locationId);
	void ShowVideoAd();
	void ShowOfferwall();
	void RequestGoldReward();
}
