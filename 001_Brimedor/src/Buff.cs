/*
 * Holds one buff applied to a unit: its rule, remaining time and shield amount. It also
 * accumulates elapsed time, so that once per second it applies the rule's damage-over-time and
 * heal-over-time effects to the unit.
 */
using System.Collections.Generic;
using TrollsModel.Rules;

public class Buff
{
    public Buff(Unit unit)
    {
        Unit = unit;
    }

    public string Name
    {
        get { return Rule.Name; }
    }

    public Unit Unit { get; private set; }
    public float TimeLeft { get; set; }
    public BuffRule Rule { get; set; }
    private float TickTime { get; set; }

    /// <summary>
    /// A buff at exactly zero time left still counts as active; it expires only once TimeLeft drops
    /// below zero.
    /// </summary>
    public bool Expired
    {
        get { return TimeLeft < 0f; }
    }

    public int Shield { get; set; }

    public void Update(float deltaTime)
    {
        UpdateTickTime(deltaTime);
        TimeLeft -= deltaTime;
    }

    /// <summary>
    /// Elapsed time accumulates and one tick fires each time it reaches a second, keeping the
    /// remainder: frames of 0.4 give 0.4, 0.8, then 1.2, which ticks and leaves 0.2. At most one
    /// tick fires per call.
    /// </summary>
    private void UpdateTickTime(float deltaTime)
    {
        TickTime += deltaTime;
        if (TickTime < 1f)
            return;

        TickTime--;

        if (Rule.Effects == null)
            return;

        List<BuffEffectRule> effects = Rule.Effects;
        for (int i = 0; i < effects.Count; i++)
        {
            ApplyBuffEffect(effects[i]);
        }
    }

    /// <summary>
    /// Only damage-over-time and heal-over-time act here; any other effect type does nothing on a
    /// tick.
    /// </summary>
    private void ApplyBuffEffect(BuffEffectRule buffEffectRule)
    {
        switch (buffEffectRule.Type)
        {
            case BuffEffectType.DamageOverTime:
                ApplyDamageOverTimeEffect(buffEffectRule);
                break;
            case BuffEffectType.HealOverTime:
                ApplyHealOverTimeEffect(buffEffectRule);
                break;
        }
    }

    private void ApplyHealOverTimeEffect(BuffEffectRule buffEffectRule)
    {
        Unit.Heal(buffEffectRule.HealPerSecond);
    }

    private void ApplyDamageOverTimeEffect(BuffEffectRule buffEffectRule)
    {
        Unit.Hit(new HitArgs { Damage = buffEffectRule.DamagePerSecond, Death = buffEffectRule.Death });
    }
}
