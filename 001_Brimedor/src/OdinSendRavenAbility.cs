/*
 * Always-valid ability that runs the base action, waits one frame and then reports itself
 * finished; OdinMuninFreezeAbility waits on its cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using TrollsModel;

public class OdinSendRavenAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction()
	{
		base.DoAction();

		StartPausableCoroutine(Action());
	}

	IEnumerator Action()
	{
		yield return null;
		OnFinishedAction();
	}
}
