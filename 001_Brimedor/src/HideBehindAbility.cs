/*
 * Ability whose validity check never passes, because it returns false even after the base check
 * succeeds; its action waits one frame and then reports itself finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrollsModel;

public class HideBehindAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		if (! base.IsValid(args))
			return false;

		return false;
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
