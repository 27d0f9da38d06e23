/*
 * IsValid looks up a target, caches it and rejects the no-target default; DoCast later uses that
 * cached target. With an ActionVisual, the clip plays once, effects are applied immediately, and
 * the action finishes after the clip's length. For any other visual, DoCast starts nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using TrollsModel;

public class SpawnUnitAbility : Ability
{
	IEffectTarget target;

	public override bool IsValid(AbilityArgs args)
	{
		target = Targeting.FindTarget(Unit.Source, Unit.Target, Rule.Targeting, null);
		if (!base.IsValid(args) || ReferenceEquals(target, NoEffectTarget.Default))
			return false;
		return true;
	}

	protected override void DoCast()
	{
		ActionVisual actionVisual = this.Visual as ActionVisual;
		
		if (actionVisual != null)
		{
			StartPausableCoroutine(Action(actionVisual));
			return;
		}
	}

	IEnumerator Action (ActionVisual actionVisual)
	{
		float seconds = actionVisual.Clip.length;
		actionVisual.PausableAnimation.Play(actionVisual.Clip, 1, false, 0);
		ApplyAbilityEffects(target);
		yield return WaitForSeconds(seconds);
		OnFinishedAction();
	}
	
	protected override void DoAction()
	{
		base.DoAction();
	}
}
