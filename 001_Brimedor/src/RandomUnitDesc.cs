/*
 * Makes a weighted random pick of a unit and item pair from a serialized list of entries.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RandomUnitDesc : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public UnitDesc Unit;
        public ItemDesc Item;
        public float Weight = -1.0f;
    }
    
    public List<Entry> Entries;

    /// <summary>
    /// Positive weights are fixed shares of 1, negative weights split the remainder equally, and
    /// zero weights are never picked. For example, weights 0.5, -1 and -1 give shares of 0.5, 0.25
    /// and 0.25. When the shares total less than 1, a draw beyond them sets both outputs to null.
    /// </summary>
    public void GetRandom(out UnitDesc unit, out ItemDesc item)
    {
        float weightLeft = 1.0f;
        int noWeightCount = 0;

        foreach (Entry entry in Entries)
        {
            if (entry.Weight > 0)
            {
                weightLeft -= entry.Weight;
            }
            else if (entry.Weight < 0)
            {
                noWeightCount++;
            }        
        }

        float r = Random.value;
        foreach (Entry entry in Entries)
        {
            if (entry.Weight != 0)
            {
                float w = entry.Weight > 0 ? entry.Weight : weightLeft / noWeightCount;
                if (r < w)
                {
                    unit = entry.Unit;
                    item = entry.Item;
                    return;
                }

                r -= w;
            }
            
        }

        unit = null;
        item = null;
    }
}
