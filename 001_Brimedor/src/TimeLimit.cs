/*
 * Serializable hours, minutes and seconds, each -1 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class TimeLimit
{
    [SerializeField]
    private int hours = -1;

    [SerializeField]
    private int minutes = -1;

    [SerializeField]
    private int seconds = -1;

    public int Hours
    {
        set { hours = value; }
        get { return hours; }
    }

    public int Minutes
    {
        set { minutes = value; }
        get { return minutes; }
    }

    public int Seconds
    {
        set { seconds = value; }
        get { return seconds; }
    }

    /// <summary>
    /// Valid when any part is positive, so the default of all -1 values is invalid.
    /// </summary>
    public bool IsValid
    {
        get { return Hours > 0 || Minutes > 0 || Seconds > 0; }
    }

    /// <summary>
    /// Built even when the limit is invalid; the default gives -1 h -1 m -1 s, which is a negative
    /// span.
    /// </summary>
    public TimeSpan TimeSpan
    {
        get { return new TimeSpan(Hours, Minutes, Seconds); }
    }
}
