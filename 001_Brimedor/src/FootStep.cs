/*
 * Plays a footstep sound once for each step time crossed in a normalized animation cycle. The
 * sound depends on the ground of the generated level. Play checks every StepTimes entry against
 * the current time and marks it played; Reset clears the marks for the next cycle.
 */
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using UnityEngine;

[System.Serializable]
public class FootStep
{
    public FootstepDesc Desc;
    public float[]      StepTimes;
    
    private readonly List<bool> stepPlayed = new List<bool>();

    public bool IsIndexPlayed(int i)
    {
        // The list grows lazily, adding one unplayed entry per call, so indexes must be asked in
        // order from 0, as Play does.
        if (i < stepPlayed.Count)
            return stepPlayed[i];

        stepPlayed.Add(false);
        return false;
    }

    public void PlaySound()
    {
        var currLevel = Stage.Instance.GeneratedLevel;
        if (currLevel != null)
        {
            Sound.Instance.Play(Desc.FindAudioItem(currLevel.Ground));
        }
    }

    public void Reset()
    {
        for (var i = 0; i < stepPlayed.Count; i++)
        {
            stepPlayed[i] = false;
        }
    }
    
    public void Play(float stepNormalizedTime)
    {
        for (int i = 0; i < StepTimes.Length; i++)
        {
            var stepTime = StepTimes[i];

            // With StepTimes 0.2 and 0.7, a time of 0.5 plays only the first step; a later 0.8
            // plays the second.
            if (!IsIndexPlayed(i) && stepNormalizedTime > stepTime)
            {
                stepPlayed[i] = true;
                PlaySound();
            }
        }
    }
}
