/*
 * Holds a source, a target and a timed rule, and counts down the rule's Delay. Once Update brings
 * the timer to zero or below, GameEffects applies the delayed effect.
 */
using TrollsModel.Rules;

public class DelayedEffect
{
	public DelayedEffect(IEffectSource source, IEffectTarget target, ITimedRule rule)
	{
		Rule = rule;
		Source = source;
		Target = target;
		DelayTimer = rule.Delay;
	}

	public bool Expired
	{
		get { return DelayTimer <= 0; }
	}

    private IEffectSource Source { get; set; }
    private IEffectTarget Target { get; set; }
    private ITimedRule Rule { get; set; }
    private float DelayTimer { get; set; }

    public void Update(float deltaTime)
	{
		DelayTimer -= deltaTime;
		// Each call made while Expired is true applies the effect again.
		if (!Expired)
			return;

        PausableSingleton<GameEffects>.Instance.ApplyDelayedEffect(Source, Target, Rule);
	}

	public override string ToString()
	{
		return Rule + "_" + DelayTimer;
	}
}
