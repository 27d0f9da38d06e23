/*
 * Always-valid ability that, after the base action, applies its effects at the grid cell given in
 * Args.
 */
using UnityEngine;


using TrollsModel;

public class OdinFreezeAbility : Ability
{
	const float UnitTargetRadius = 0.45f;

	public override bool IsValid(AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction()
	{
		base.DoAction();

		ApplyAbilityEffects(new PositionEffectTarget(Args.Grid));
	}
}
