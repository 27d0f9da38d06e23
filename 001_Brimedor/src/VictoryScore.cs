/*
 * Panel that shows one score; UpdateLayout writes the score straight into its integer label.
 */
using System;
using Brimedor;
using UnityEngine;

[Serializable]
public class VictoryScore : ContentPanel
{
    [SerializeField]
    private IntLabel scoreLabel;

    public IntLabel ScoreLabel
    {
        get { return scoreLabel; }
        set { scoreLabel = value; }
    }

    public void UpdateLayout(int score)
    {
        ScoreLabel.Value = score;
    }
}
