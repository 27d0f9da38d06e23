/*
 * Ability descriptor resolved to DigAbility, with an invulnerability flag.
 */
using UnityEngine;
				
[System.Serializable]
public class DigAbilityDesc : AbilityDesc
{
	public bool GrantInvulnerability;

	public override System.Type Logic { get { return typeof (DigAbility); } }
}
