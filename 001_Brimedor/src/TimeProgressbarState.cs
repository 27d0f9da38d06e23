/*
 * Shows a countdown label; each update rebuilds a TimeSpan of whole seconds from timeLeft, rounded
 * with Mathf.RoundToInt.
 */
using System;

using UnityEngine;

[Serializable]
public class TimeProgressbarState : ProgressbarState
{
    [SerializeField] private TimeSpanLabel timerLabel;

    public override void PausableUpdate()
    {
        UpdateLayout();
    }

    protected override void UpdateLayout()
    {
        int timeLeft = 0;
        timerLabel.Value = new TimeSpan(0, 0, Mathf.RoundToInt(timeLeft));
    }
}
