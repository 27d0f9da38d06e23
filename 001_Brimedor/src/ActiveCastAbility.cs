/*
 * A Slave-priority ability; each action applies the rule's effects at the position given in the
 * cast args.
 */
using TrollsModel;
using UnityEngine;

public class ActiveCastAbility : Ability
{
	public override AbilityPriority Priority { get { return AbilityPriority.Slave; } }
	
	protected override void DoAction()
	{
		base.DoAction();
		PausableSingleton<GameEffects>.Instance.ApplyEffects(Unit.Source, new PositionEffectTarget(Args.Position), Rule.Effects);
	}
}
