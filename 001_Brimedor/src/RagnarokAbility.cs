/*
 * Ability that adds no behaviour of its own: validity, cast and action all defer to the base
 * Ability.
 */
using UnityEngine;
using TrollsModel;

public class RagnarokAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;

		return true;
	}
	
	protected override void DoCast()
	{
		base.DoCast();
	}
	
	protected override void DoAction()
	{
		base.DoAction();
	}
}
