/*
 * Validity needs a found target, except that Slave-priority abilities on Trolls always pass. A
 * non-continuous action applies effects once. A continuous action repeats its effects each tick
 * until the target is lost, the tick count is reached, or the action finishes.
 */
using System.Collections;
using UnityEngine;

public class AttackAbility : Ability
{
	private IEffectTarget target;

	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;

		if (Priority == AbilityPriority.Slave && Unit is Troll)
			return true;
		
		target = FindTarget();
		return target.HasTarget;
	}

	protected override void DoAction()
	{
		base.DoAction();

		if (Rule.Continuous)
		{
			StartPausableCoroutine(Action());
		}
		else
		{
			// A unit target, or no target yet, is always replaced; a target without a unit is kept
			// unless the new search finds something.
			if (target == null || target.Unit != null)
			{
				target = FindTarget();
			}
			else
			{
				IEffectTarget newTarget = FindTarget();
				if (newTarget.HasTarget)
				{
					target = newTarget;
				}
			}

			PausableSingleton<GameEffects>.Instance.ApplyEffects(Unit.Source, target, Rule.Effects);
			OnFinishedAction();
		}
	}

	private IEnumerator Action()
	{
		target = FindTarget();
		int ticks = 1;
		int continuousTickCount = Mathf.Max(Rule.ContinuousTickCount, 1);

		while (!FinishedAction && target.HasTarget)
		{
			PausableSingleton<GameEffects>.Instance.ApplyEffects(Unit.Source, target, Rule.Effects);
			yield return WaitForSeconds(Rule.ContinuousTickDuration);
			target = FindTarget();
			// With a count of 3, effects are applied at ticks 1, 2 and 3, and then the loop
			// breaks.
			if (ticks++ >= continuousTickCount)
				break;
		}

		OnFinishedAction();
	}
}
