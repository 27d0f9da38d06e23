/*
 * Ability descriptor holding an array of other ability descriptors, resolved to ToggleAbility
 * logic.
 */
using UnityEngine;

[System.Serializable]
public class ToggleAbilityDesc : AbilityDesc {
	public AbilityDesc[] Abilities;
	
	public override System.Type Logic { get { return typeof (ToggleAbility); } }
}
