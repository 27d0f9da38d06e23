/*
 * Ability descriptor with no settings whose Logic resolves to SummonAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class SummonAbilityDesc : AbilityDesc
{
	public override System.Type Logic { get { return typeof (SummonAbility); } }
}
