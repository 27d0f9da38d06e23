/*
 * Ability descriptor with no settings whose Logic resolves to ActiveCastAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class ActiveCastAbilityDesc : AbilityDesc
{
	public override System.Type Logic { get { return typeof (ActiveCastAbility); } }
}
