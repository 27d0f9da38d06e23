/*
 * Knockback descriptor whose Logic is AttackAbility, the same logic as AttackAbilityDesc.
 */
using UnityEngine;

[System.Serializable]
public class KnockbackAbilityDesc : AbilityDesc
{
        public override System.Type Logic { get { return typeof(AttackAbility); } }
}
