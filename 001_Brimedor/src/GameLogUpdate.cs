/*
 * Game log record whose numeric setters clamp negatives to zero through Mathf.Max: assigning Score
 * = -5 stores 0, while 120 stays 120. Attempts and the other plain fields take any value
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameLogUpdate
{
    private int goldGained;
    public string PlayerId;
    public string LevelName;
    public string Status;
    public int KillTime
    {
        get { return killTime; }
        set { killTime = Mathf.Max(value, 0); }
    }
    public int Score
    {
        get { return score; }
        set { score = Mathf.Max(value, 0); }
    }

    private int killTime;
    private int score;
    public int GoldGained
    {
        get { return goldGained; }
        set { goldGained = Mathf.Max(value, 0); }
    }

    public int Time
    {
        get { return time; }
        set { time = Mathf.Max(value, 0); }
    }

    private int time;
    public bool Editor;
    public string DevicePlatform;
    public List<string> SelectedCardNames;
    public string ClientVersion;
    public string FailedObjective;
    public int Attempts;
}
