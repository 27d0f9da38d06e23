/*
 * Shows the Android review prompt with localized text and records in GameProgress that review was
 * asked. IsAskForReviewAvailable allows the prompt only after a premium purchase while that flag
 * is clear.
 */
using Polyglot;
using Prime31;
using UnityEngine;

public class ReviewService : ServiceSingleton<ReviewService> {
    private float timeReviewWasAsked;
    [SerializeField] private float timeout = 24 * 60 * 60;

    public void DebugReset() {
        GameProgress.Instance.AskedForReview = false;
        timeReviewWasAsked = 0;
    }

    public void AskForReview() {
        string title = Localization.Get("Review.Title");
        string message = Localization.Get("Review.Message");

        EtceteraAndroid.askForReviewNow(title, message, false);
        GameProgress.Instance.AskedForReview = true;
        timeReviewWasAsked = Time.time;
    }

    void Close(string obj) {
        PopupService.Instance.CloseSystemPopup();
    }

    public void Update() {
        // Time.time counts seconds since startup, so the flag clears once the timeout (86400
        // seconds by default) elapses in this session, and it is cleared again on every later
        // frame.
        if (timeReviewWasAsked + timeout < Time.time) {
            GameProgress.Instance.AskedForReview = false;
        }
    }

    public bool IsAskForReviewAvailable() {
        return !GameProgress.Instance.AskedForReview && GameProgress.Instance.PremiumShopItemPurchased;
    }
}
