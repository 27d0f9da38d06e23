/*
 * Ability descriptor mapped to AttackAbility; the Odin raven and spear descriptors extend it.
 */
using UnityEngine;
				
[System.Serializable]
public class AttackAbilityDesc : AbilityDesc
{
    public override System.Type Logic { get { return typeof (AttackAbility); } }
}
