using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using TrollsModel;

public class OdinThrowSpearAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction()
	{
		if (Visual) {
			Visual.DoAction(this);
		}

		StartPausableCoroutine (Action ());
	}
	
	void AreaHit()
	{		

	}

	/// <summary>
	/// Waits for the ability's duration, then reports the action as finished.
	/// </summary>
	IEnumerator Action()
	{
		yield return WaitForSeconds(Duration);
		OnFinishedAction();
	}
}
