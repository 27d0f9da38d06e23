/*
 * Ability descriptor with a speed value, resolved to MoveKnockbackAbility logic.
 */
using UnityEngine;
				
[System.Serializable]
public class MoveKnockbackAbilityDesc : AbilityDesc
{
	public float Speed;

	public override System.Type Logic { get { return typeof (MoveKnockbackAbility); } }
}
