/*
 * Ability that is valid whenever the base check passes; its action waits one frame and then
 * reports itself finished.
 */
using UnityEngine;
using System.Collections;

public class PatrolAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;

		return true;
	}

	protected override void DoAction()
	{
		StartPausableCoroutine(Action());
	}

	IEnumerator Action ()
	{
		yield return null;

		OnFinishedAction();
	}
}
