/*
 * Chooses how to run the action from the visual's type. A ToMeleeVisual runs its state switch; an
 * ActionVisual plays its clip once and waits for the clip's length. In both cases the action is
 * reported finished before effects are applied to the unit's target. For any other visual type,
 * nothing is started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using TrollsModel;

public class PlayAnimationAbility : DefaultAbility
{
	protected override void DoAction()
	{
		ToMeleeVisual toMeleeVisual = this.Visual as ToMeleeVisual;
		
		if (toMeleeVisual != null)
		{
			StartPausableCoroutine(Action(toMeleeVisual));
			return;
		}

		ActionVisual actionVisual = this.Visual as ActionVisual;
		
		if (actionVisual != null)
		{
			StartPausableCoroutine(Action(actionVisual));
			return;
		}
	}

	IEnumerator Action (ToMeleeVisual toMeleeVisual)
	{
		yield return StartCoroutine(toMeleeVisual.SwitchState());
		OnFinishedAction();
		ApplyAbilityEffects(this.Unit.Target);
	}

	IEnumerator Action (ActionVisual actionVisual)
	{
		float seconds = actionVisual.Clip.length;
		actionVisual.PausableAnimation.Play(actionVisual.Clip, 1, false, 0);
		yield return WaitForSeconds(seconds);
		OnFinishedAction();
		ApplyAbilityEffects(this.Unit.Target);
	}
}
