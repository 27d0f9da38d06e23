using System.Collections.Generic;
using JetBrains.Annotations;
using TrollsModel.Rules;

/// <summary>
/// This class handles applying an effect after a delay for a given target.
/// </summary>
[UsedImplicitly]
public class DelayedEffects : PausableSingleton<DelayedEffects>
{
    /// <summary>
    /// Effects that are live this frame; only the update loop adds to or removes from this list.
    /// </summary>
    private readonly List<DelayedEffect> delayedEffects      = new List<DelayedEffect>();
    /// <summary>
    /// Effects queued by Add, moved into the live list at the start of the next update so a delayed
    /// effect can queue another while the live list is being iterated.
    /// </summary>
    private readonly List<DelayedEffect> newDelayedEffects   = new List<DelayedEffect>();
    /// <summary>
    /// Effects that expired during the current update, removed after the loop so indices stay
    /// valid.
    /// </summary>
    private readonly List<DelayedEffect> expiredEffects      = new List<DelayedEffect>();

    protected override void Initialize()
    {
        // Clear out any remaining delayed effects when the level ends.
        Stage.LevelEndedEvent += (_, __) => Clear();
    }

    /// <summary>
    /// Clears all internal lists.
    /// </summary>
    private void Clear()
    {
        // The expired list is not cleared here; it is reset at the start of every update instead.
        delayedEffects.Clear();
        newDelayedEffects.Clear();
    }

    protected override void PausableUpdate()
    {
        // Add any new effects (this is to prevent collection modified exception).
        delayedEffects.AddRange(newDelayedEffects);
        newDelayedEffects.Clear();
        // Effects queued during this update wait until the next frame before their first tick.
        expiredEffects.Clear();

        // Update all existing effects.
        for (int i = 0; i < delayedEffects.Count; ++i)
        {
            UpdateEffect(delayedEffects[i]);
        }

        // Remove expired effects.
        for (int i = 0; i < expiredEffects.Count; i++)
        {
            DelayedEffect expiredEffect = expiredEffects[i];
            // Remove finds the first match by reference, so each expired entry must appear in the
            // live list only once.
            delayedEffects.Remove(expiredEffect);
        }
    }

    private void UpdateEffect(DelayedEffect effect)
    {
        // deltaTime comes from the pausable base, so delayed effects do not advance while the game
        // is paused.
        effect.Update(deltaTime);

        if (effect.Expired)
        {
            expiredEffects.Add(effect);
        }
    }

    /// <summary>
    /// Adds a new delayed effect rule for given target and source.
    /// </summary>
    public void Add(IEffectSource source, IEffectTarget target, ITimedRule rule)
    {
        // Queued rather than added directly because this can be called while the live list is
        // being iterated.
        newDelayedEffects.Add(new DelayedEffect(source, target, rule));
    }
}
