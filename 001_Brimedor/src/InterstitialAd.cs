/*
 * Show switches the AdsFSM machine to Interstitial and labels the location; Close switches it to
 * Off and reports the interstitial finished to AdService.
 */
using Brimedor;
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class InterstitialAd : Singleton<InterstitialAd> {
	[SerializeField]
	private Text label;

	public void Show(string locationId) {
		FSMService.Go("AdsFSM", "Interstitial");
		label.text = "Showing interstitial at " + locationId;
	}

	public void Close() {
		FSMService.Go("AdsFSM", "Off");
		AdService.Instance.FireInterstitialFinished();
	}
}
