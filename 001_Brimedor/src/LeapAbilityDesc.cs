/*
 * Ability descriptor with no settings whose Logic resolves to LeapAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class LeapAbilityDesc : AbilityDesc
{
	public override System.Type Logic { get { return typeof (LeapAbility); } }
}
