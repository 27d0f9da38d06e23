/*
 * Shows a TimeSpan, passing days, hours, minutes, seconds and milliseconds as format arguments 0
 * to 4; the Reset format turns 1:05:09 into 05:09, and a negative span shows zeros unless
 * allowNegative is set.
 */
using System;
using Brimedor.UI;
using UnityEngine;

[Serializable]
public class TimeSpanLabel : ValueLabel<TimeSpan>
{
    [SerializeField]
    private bool allowNegative; 

    public void Start()
    {
        UpdateLayout();
    }

    public override void Reset()
    {
        base.Reset();
        Format = "{2:00}:{3:00}";
    }

    protected override string CreateFormat()
    {
        if (!allowNegative)
        {
            if (Value.TotalMilliseconds < 0)
            {
                return string.Format(Format, 0, 0, 0, 0, 0);
            }
        }
        return string.Format(Format, Value.Days, Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds);
    }
}
