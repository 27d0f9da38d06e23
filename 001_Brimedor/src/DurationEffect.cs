using TrollsModel.Rules;
using UnityEngine;

/// <summary>
/// An effect that persists over multiple ticks, applied once at each tick.
/// </summary>
public class DurationEffect
{

    /// <summary>
    /// Schedules the ticks for a rule that has a Duration; the first tick is due after InitialDelay
    /// if that is positive, otherwise after one TickDuration.
    /// </summary>
    public DurationEffect(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule)
    {
        var durationRule = effectRule.Duration;

        Source = source;
        Target = target;
        EffectRule = effectRule;

        if (durationRule.InitialDelay > 0)
        {
            // If we have an initial delay, we apply effect once instead of n-1 times.
            TickTimer = durationRule.InitialDelay;
            // With 3 ticks and a delay, the first tick fires after InitialDelay and 3 ticks run in
            // total; at least one tick always runs.
            TicksRemaining = Mathf.Max(1, durationRule.Ticks);
        }
        else
        {
            TickTimer = durationRule.TickDuration;
            // Without a delay the caller applies the first tick right away, so only Ticks - 1
            // remain; 3 ticks become 1 immediate and 2 scheduled.
            TicksRemaining = durationRule.Ticks - 1;
        }


        if (!string.IsNullOrEmpty(durationRule.Logic))
        {
            // Unknown logic names leave Logic null, which falls back to plain reapplication.
            switch (durationRule.Logic)
            {
                case "Barrage":
                    Logic = new BarrageEffect(this);
                    break;
            }
        }
    }

    public bool Expired
    {
        get { return TicksRemaining <= 0;}
    }
    

    /// <summary>
    /// The source of the effect.  The owner of the unit that applied it.
    /// </summary>
    public IEffectSource Source { get; private set; }

    /// <summary>
    /// The target of the effect.  The object(s) affected by it.
    /// </summary>
    public IEffectTarget Target { get; private set; }

    /// <summary>
    /// The effect rule that caused this duration.
    /// </summary>
    public ApplyEffectRule EffectRule { get; private set; }

    /// <summary>
    /// The time remaining until the next tick in seconds.
    /// </summary>
    private float TickTimer { get; set; }

    /// <summary>
    /// The number of ticks remaining.
    /// </summary>
    private int TicksRemaining { get; set; }
    private IEffectLogic Logic { get; set; }

    /// <summary>
    /// Update the effect.
    /// Will trigger an effect on tick completion.
    /// </summary>
    public void Update()
    {
        TickTimer -= Time.deltaTime;
        // Adding TickDuration to the timer, rather than resetting it, carries any overshoot into
        // the next tick so a long frame does not drift the schedule; at most one tick fires per
        // frame.
        if (TickTimer > 0.0f) return;

        TickTimer += EffectRule.Duration.TickDuration;
        TicksRemaining--;

        if (Logic != null)
        {
            // Custom logic replaces the normal apply entirely for this tick.
            Logic.Step();
        }
        else
        {
            // If we have no logic, just apply as normal.
            PausableSingleton<GameEffects>.Instance.ApplyEffect(Source, Target, EffectRule, true);
        }
    }
}
