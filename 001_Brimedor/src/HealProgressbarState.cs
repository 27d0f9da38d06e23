/*
 * Fills a slider with a heal-point ratio on each update. It does nothing when no Stage exists and
 * shows the bar full when the maximum is not positive.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class HealProgressbarState : ProgressbarState
{
    [SerializeField] private Slider slider;

    public override void PausableUpdate()
    {
        UpdateLayout();
    }

    protected override void UpdateLayout()
    {
        if (!PausableSingleton<Stage>.HasInstance())
        {
            return;
        }
        
        int max = 0;
        if (max > 0)
        {
            int maxHealPoints = max;
            int currentHealPoints = 0;
            slider.value = (float)(currentHealPoints / maxHealPoints);
        }
        else
        {
            slider.value = 1;
        }
    }
}
