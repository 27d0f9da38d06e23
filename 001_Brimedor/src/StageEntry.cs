/*
 * Weighted entry that names a stage. It reports itself valid only when the application is not
 * playing, so during play every StageEntry is invalid.
 */
using System;
using UnityEngine;

[Serializable]
public class StageEntry : WeightedEntry
{
    #region Inspector Stuff

    [SerializeField] [RequiredField] private string stageName;
    
    #endregion

    public override bool IsValid
    {
        get { return !Application.isPlaying; }
    }

    public string StageName
    {
        get { return stageName; }
    }

    public override string ToString()
    {
        return "StageEntry Stage: " + StageName + ", valid: " + IsValid;
    }
}
