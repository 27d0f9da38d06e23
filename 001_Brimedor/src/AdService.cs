using System;
using UnityEngine;

/// <summary>
/// Shows ads through the ad network (AdMob). When the network has no ad, an interstitial counts as
/// finished at once and a video prompt as declined, so callers carry on without a reward.
/// </summary>
public class AdService : Singleton<AdService>
{
	private readonly IAd network = new AdMobService();
	private Action interstitialFinished;
	private Action videoFinished;

	public void ShowInterstitial(string locationId, Action finished)
	{
		InitializeNetwork();
		interstitialFinished = finished;
		if (network.IsInterstitialAvailable)
			network.ShowInterstitialAd(locationId);
		else
			FireInterstitialFinished();
	}

	public void PromptToWatchVideoAd(Action watched, Action declined, string locationId, string titleKey, string descKey)
	{
		InitializeNetwork();
		if (!network.IsVideoAdsAvailable)
		{
			Debug.Log("Ads: no video ad at " + locationId);
			if (declined != null)
				declined();
			return;
		}
		PopupService.Instance.ShowDialogPopup(titleKey, descKey, "Ads.ShowAdPrompt.Ok", () =>
		{
			videoFinished = watched;
			network.ShowVideoAd();
		}, "Ads.ShowAdPrompt.Cancel", () => { if (declined != null) declined(); });
	}

	public void ShowOfferwall(Action<OfferwallTransaction> rewarded, string locationId)
	{
		InitializeNetwork();
		if (network.IsOfferwallAvailable)
			network.ShowOfferwall();
		else
			Debug.Log("Ads: no offerwall at " + locationId);
	}

	public void RequestAdGoldReward()
	{
		InitializeNetwork();
		network.RequestGoldReward();
	}

	public void FireInterstitialFinished()
	{
		Action finished = interstitialFinished;
		interstitialFinished = null;
		if (finished != null)
			finished();
	}

	public void FireVideoFinished()
	{
		Action finished = videoFinished;
		videoFinished = null;
		if (finished != null)
			finished();
	}

	private void InitializeNetwork()
	{
		if (!network.IsInitialized)
			network.Initialize();
	}
}
