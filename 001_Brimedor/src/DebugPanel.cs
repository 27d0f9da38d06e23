/*
 * Debug menu whose public methods serve as button handlers. Progress and combat actions forward to
 * DebugLibrary or Stage, gold changes go to GameProgress.Instance.Gold, and ad and notification
 * buttons call AdService and LocalPushService on their existing instances. The panel keeps no
 * state besides the nullGameObject reference used by Crash.
 */
using System;
using Brimedor.Debug;
using Brimedor.Village;
using Brimedor.Village.UI;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;

public class DebugPanel : Singleton<DebugPanel> {
    public GameObject nullGameObject;
    

    public void CompleteCurrentLevel() {
        // Completes the current level with a score of 100; outside of play DebugLibrary does not
        // use the score.
        DebugLibrary.CompleteCurrentLevel(100);
    }

    public void CompleteCampaign() {
        DebugLibrary.CompleteCampaign();
    }

    public void CompleteChapter() {
        DebugLibrary.CompleteChapter();
    }

	public void OnClearProgress()
	{
        // Goes through GameProgress.DebugReset, unlike NullProgress, which clears progress data
        // and does nothing when no GameProgress exists.
        DebugLibrary.Reset();
	}

    public void AskForReview() {
        if (ReviewService.HasInstance()) ReviewService.Instance.AskForReview();
    }

    public void Crash() {
        // Logs the referenced object and then calls Application.Quit, which the Unity editor
        // ignores.
        Debug.Log(nullGameObject.ToString());
        Application.Quit();
    }

    void RecurseUntilCrash() {
        RecurseUntilCrash();
    }

    public void DeletePrefs() {
        P31Prefs.removeAll();
    }

	public void OnUnlockAll()
	{
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
	}
    
	public void OnUnlockTrolls()
	{
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
	}
    
	public void OnUnlockSpells()
	{
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
	}
    
	public void OnUnlockSlots()
	{
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
	}

    public void OnUnlockLevels()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
    }
    
	public void OnCompleteLevels()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
    }

    public void OnCompleteNextLevel()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
    }

    public void OnUnlockNextStage()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
    }

    public void NullProgress()
	{
        DebugLibrary.NullProgressData();
    }

	public void OnKillAllVikings()
	{
		// Calls Stage.KillAllVikings directly, without the play-state check that the DebugLibrary
		// completion methods make first.
		Stage.KillAllVikings();
	}

	public void OnInflict50AllVikings()
	{
        DebugLibrary.InflictDamageAllVikings(500);
	}

	public void OnAddGold()
	{
        // Adding and resetting gold use different update calls on the Gold value: the delta
        // variant with one million here, the immediate variant with zero below.
        GameProgress.Instance.Gold.UpdateValueAndApparentDelta(1000000, false);
	}

	public void OnResetGold()
	{
        GameProgress.Instance.Gold.UpdateValueAndApparentImmediate(0);
	}

    public void OnResetStageUnlocks()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "Not implemented.", this);
    }
    public void AmazonButton()
    {
        Log.Error("Debug", ErrorCode.VOID_NOT_IMPLEMENTED, "AmazonButton() not implemented.");
    }

    private void OnFacebookGraphPostCompleted(string error, object obj)
    {
    }
    

	public void ShowOfferWall()
	{
        AdService.Instance.ShowOfferwall(null, "Debug");
	}

    public void ShowInterstitialAd()
    {
        AdService.Instance.ShowInterstitial("LevelComplete", null);
    }

    public void ShowBrandEngageOffers()
    {
        AdService.Instance.PromptToWatchVideoAd(null, null, "Debug", "Ads.ShowAdPrompt.Title", "Ads.ShowAdPrompt.Description");
    }

    public void RequestAdGoldReward()
    {
        AdService.Instance.RequestAdGoldReward();
    }

    public void ScheduleLocalNotifications()
    {
        LocalPushService.Instance.DebugNotifyNow();
    }

	public void OnEnable()
	{
        if (!GameProgress.HasInstance()) return;
	}

    static string GetTimeRemaing(TimeSpan span)
    {
        return "Time Remaining: " + span.Hours + " hours, " + span.Minutes + " minutes";
    }
}
