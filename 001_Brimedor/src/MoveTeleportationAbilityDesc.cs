/*
 * Ability descriptor with no settings whose Logic resolves to MoveTeleportationAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class MoveTeleportationAbilityDesc : AbilityDesc
{
	public override System.Type Logic { get { return typeof (MoveTeleportationAbility); } }
}
