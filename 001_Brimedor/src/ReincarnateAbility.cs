/*
 * Ability that is valid only when the base check passes and a target exists. Casting clamps a
 * negative Args.Index to 0 before the base cast, and the action calls Reincarnate after the base
 * action.
 */
using UnityEngine;

using System;

using TrollsModel;

public class ReincarnateAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;

		return HasTarget();
	}
	
	protected override void DoCast()
	{
		Args.Index = Args.Index < 0 ? 0 : Args.Index;
		
		base.DoCast();
	}
	
	protected override void DoAction()
	{
		base.DoAction();
		
		Reincarnate();
	}

	// Helpers
	void Reincarnate()
	{
	}

	public override void OnDie(DeathArgs args)
	{
	}
}
