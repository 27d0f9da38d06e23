/*
 * Shows the current score against the previous best. The best label gets the higher of the two,
 * and both score panels get the current score. Only the new-record panel shows when current beats
 * oldBest; a tie shows the regular panel.
 */
using System;
using Brimedor;
using UnityEngine;

[Serializable]
public class VictoryScorePanel : ContentPanel
{
    [SerializeField]
    private IntLabel veryBestScore;

    [SerializeField]
    private VictoryScore yourCurrentScore = new VictoryScore();

    [SerializeField]
    private VictoryScore newBestScore = new VictoryScore();

    public void UpdateLayout(int current, int oldBest)
    {
        veryBestScore.Value = Mathf.Max(current, oldBest);
        
        newBestScore.UpdateLayout(current);
        yourCurrentScore.UpdateLayout(current);

        var madeNewRecord = current > oldBest;

        yourCurrentScore.SetActive(!madeNewRecord);
        newBestScore.SetActive(madeNewRecord);
    }
}
