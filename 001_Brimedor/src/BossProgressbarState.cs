/*
 * Drives a slider from the current boss's health. Start hooks three static Stage events: the spawn
 * of a Boss-class viking stores it as BossViking, the death of that viking empties the bar and
 * forgets it, and a level end also forgets it. Each update then recomputes the fill from
 * BossViking, or shows the bar full when there is none.
 */
using System;

using TrollsModel.Rules;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BossProgressbarState : ProgressbarState
{
    [SerializeField] private Slider slider;

    public Viking BossViking { get; set; }

    public override void Start()
    {
        // base.Start must run first so the flag listener that shows and hides this bar gets
        // registered.
        base.Start();
        Stage.LevelEndedEvent += InstanceOnLevelEndedEvent;
        Stage.VikingSpawned += InstanceOnVikingSpawned;
        Stage.VikingKilledEvent += InstanceOnVikingKilledEvent;
    }

    private void InstanceOnVikingKilledEvent(Viking viking)
    {
        // A destroyed slider means the owning bar is gone; stop listening.
        if (slider == null)
        {
            Stage.LevelEndedEvent -= InstanceOnLevelEndedEvent;
            Stage.VikingSpawned -= InstanceOnVikingSpawned;
            Stage.VikingKilledEvent -= InstanceOnVikingKilledEvent;
            return;
        }

        if (BossViking != null && BossViking == viking)
        {
            slider.value = 0;
            // Because the reference is cleared here, the next update while the content is active
            // sets the bar back to 1.
            BossViking = null;
        }
    }

    private void InstanceOnLevelEndedEvent(LevelRule levelDesc, LevelEndType levelEndType)
    {
        BossViking = null;
    }

    private void InstanceOnVikingSpawned(Viking viking)
    {
        if (viking.Class == UnitClass.Boss)
        {
            BossViking = viking;
        }
    }

    public override void PausableUpdate()
    {
        UpdateLayout();
    }

    protected override void UpdateLayout()
    {
        if (BossViking != null)
        {
            float max = BossViking.MaxHitPoints;
            float actual = BossViking.HitPoints;
            // Fraction of health left, e.g. 250 of 1000 hit points gives 0.25.
            slider.value = actual / max;
        }
        else
        {
            slider.value = 1;
        }
    }
}
