/*
 * Ability descriptor with no settings whose Logic resolves to MoveToPointAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class MoveToPointAbilityDesc : AbilityDesc
{
	public override System.Type Logic { get { return typeof (MoveToPointAbility); } }
}
