/*
 * Base entry for weighted selection. The weight defaults to 1 and IsValid is always true here;
 * subclasses can override IsValid to exclude entries.
 */
using System;
using UnityEngine;

[Serializable]
public class WeightedEntry : IWeightedEntry
{
    #region Inspector Stuff
    // % chance that this entry is chosen.
    [Count(typeof(WeightedEntry), typeof(float), "%")] [SerializeField] private float weight = 1;

    #endregion
    #region IWeightedEntry

    public float Weight
    {
        get { return weight; }
        set { weight = value; }
    }

    public virtual bool IsValid
    {
        get { return true; }
    }

    #endregion
}
