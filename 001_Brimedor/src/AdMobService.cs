/*
 * Adapts the AdMob network to the IAd interface. It reports itself as unsupported and never offers
 * an offerwall. Interstitial and video capability depend only on whether the two static ad-unit
 * ids are non-null. Incoming ad callbacks are routed by comparing their id with the video id
 * first, then the interstitial id.
 */
using System;
using TrollsModel.Ads;
using UnityEngine;

public class AdMobService : IAd
{
	private const string LogId = "Ads.AdMob";

	private static string Image = "ca-app-pub-0000000000000000/0000000001";
	private static string Video = "ca-app-pub-0000000000000000/0000000002";

	public AdNetwork AdNetwork { get { return AdNetwork.AdMob; } }

	public bool IsSupported { get { return false; } }

	public bool HasInterstitialCapability { get { return Image != null; } }
	public bool HasVideoAdsCapability { get { return Video != null; } }
	public bool HasOfferwallCapability { get { return false; } }

	public bool IsInterstitialAvailable { get; private set; }

	public bool IsVideoAdsAvailable { get; private set; }
	public bool IsOfferwallAvailable { get { return false; } }
	public bool IsInitialized { get; private set; }

	public bool HasManagerComponent { get { return false; } }
	public string ManagerComponentName { get { return null; } }

	public void Initialize()
	{
		IsInitialized = true;
	}

	private void ShowOverlay(string id)
	{
	}

	private void LeavingApplication(string id) 
	{
	}

	private void DismissingAd(string id) 
	{
		// A dismissed ad raises the matching AdService finish event, and an id that matches
		// neither unit raises nothing.
		if (id == Video)
			Singleton<AdService>.Instance.FireVideoFinished();
		else if (id == Image)
			Singleton<AdService>.Instance.FireInterstitialFinished ();
	}

	private void ReceivedAd(string id)
	{
		// Marks only the matching ad type as available, and an unknown id changes no flag.
		if (id == Video)
			IsVideoAdsAvailable = true;
		else if (id == Image)
			IsInterstitialAvailable = true;
	}		

	public void ShowInterstitialAd(String locationId)
	{
	}

	public void ShowVideoAd()
	{
	}

	public void ShowOfferwall()
	{
		// Not supported
	}

	public void RequestGoldReward()
	{
	}

	public void _OnApplicationPause(bool isPaused)
	{
	}

	public void _OnDestroy()
	{
	}
}
