/*
 * Switches the ads state machine to its video state and counts down countdownTimer seconds in a
 * label, rounded to whole seconds. When the time runs out, or Close sets the timer to zero, it
 * turns the state machine off and reports the video as finished.
 */
using UnityEngine;
using System.Collections;
using Brimedor;
using Brimedor.StateMachine;

public class VideoAd : Singleton<VideoAd>
{

    [SerializeField] private IntLabel label;
    [SerializeField] private float countdownTimer;

    private float timer;

    #region Public API

    public void Show()
    {
        FSMService.Go("AdsFSM", "Video");
        StartCoroutine(CountDown());
    }

    #endregion

    #region Private Logic

    private IEnumerator CountDown() {
        timer = countdownTimer;

        while (timer > 0) {
            timer -= Time.deltaTime;
            label.Value = Mathf.RoundToInt(timer);
            yield return null;
        }

        CloseVideoAd();
    }

    #endregion

    public void Close()
    {
        timer = 0;
    }

    private void CloseVideoAd()
    {
        FSMService.Go("AdsFSM", "Off");
        Singleton<AdService>.Instance.FireVideoFinished();
    }
}
