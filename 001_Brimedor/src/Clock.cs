/*
 * Reports time shifted by a stored server offset: setting UtcNow records the difference from the
 * local UTC clock in seconds, and UtcNow and Today add that offset back.
 */
using System;
using UnityEngine;

public class Clock : Singleton<Clock>
{
    private static double serverSkew;

    public static DateTime UtcStart { get; private set; }
    private void OnApplicationPause(bool paused)
    {
        UtcStart = UtcNow;
    }


    public static DateTime UtcNow
    {
        get { return DateTime.UtcNow.AddSeconds(serverSkew); }
        set
        {
            DateTime utc = value.ToUniversalTime();
            serverSkew = (utc - DateTime.UtcNow).TotalSeconds;
        }
    }

    public static DateTime Today
    {
        get { return DateTime.Today.AddSeconds(serverSkew); }
    }


    public static void DebugAddSeconds(int seconds)
    {
    }
}
