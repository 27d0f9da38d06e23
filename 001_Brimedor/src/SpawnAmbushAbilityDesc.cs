/*
 * Ability descriptor with a count, resolved to SpawnAmbushAbility logic.
 */
using UnityEngine;
				
[System.Serializable]
public class SpawnAmbushAbilityDesc : AbilityDesc
{
    public int Count;

	public override System.Type Logic { get { return typeof (SpawnAmbushAbility); } }
}
