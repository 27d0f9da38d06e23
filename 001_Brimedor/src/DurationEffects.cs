using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor;
using UnityEngine;

/// <summary>
/// This class handles applying multiple effects over a standard interval.  Eg. This is where damage over time is
/// calculated.
/// </summary>
[UsedImplicitly]
public class DurationEffects : PausableSingleton<DurationEffects>
{
    /// <summary>
    /// Active duration effects; changed only inside PausableUpdate.
    /// </summary>
    private readonly List<DurationEffect> durationEffects      = new List<DurationEffect>();
    /// <summary>
    /// Effects queued by Add; a tick may apply an effect that adds a new duration while the live
    /// list is being iterated.
    /// </summary>
    private readonly List<DurationEffect> newDurationEffects   = new List<DurationEffect>();
    /// <summary>
    /// Gathered during the update loop and removed after it so the loop indices stay valid.
    /// </summary>
    private readonly List<DurationEffect> expiredEffects      = new List<DurationEffect>();

    protected override void Initialize()
    {
        // Clear out any remaining duration effects when the level ends.
        Stage.LevelEndedEvent += (_, __) => Clear();
    }

    /// <summary>
    /// Clears all internal lists.
    /// </summary>
    private void Clear()
    {
        durationEffects.Clear();
        // The expired list is reset at the start of each update, so it does not need clearing
        // here.
        newDurationEffects.Clear();
    }

    protected override void PausableUpdate()
    {
        // Add any new effects (this is to prevent collection modified exception).
        durationEffects.AddRange(newDurationEffects);
        newDurationEffects.Clear();
        expiredEffects.Clear();

        // Update all existing durations.
        for (int i = 0; i < durationEffects.Count; ++i)
        {
            DurationEffect durationEffect = durationEffects[i];
            // Update reads Time.deltaTime directly; this loop is what stops it advancing while the
            // game is paused.
            durationEffect.Update();

            if (durationEffect.Expired)
            {
                expiredEffects.Add(durationEffect);
            }
        }

        // Remove dead durations.
        for (int i = 0; i < expiredEffects.Count; i++)
        {
            DurationEffect expiredEffect = expiredEffects[i];
            // Removal is by reference and finds the first match, so adding the same instance twice
            // would leave a copy behind.
            durationEffects.Remove(expiredEffect);
        }
    }

    /// <summary>
    /// Adds a new duration effect.
    /// </summary>
    public void Add(DurationEffect durationEffect)
    {
        // Takes effect from the next frame.
        newDurationEffects.Add(durationEffect);
    }
}
