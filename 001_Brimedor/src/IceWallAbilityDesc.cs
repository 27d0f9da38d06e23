/*
 * Ability descriptor with a GridX value whose Logic is SpawnUnitAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class IceWallAbilityDesc : AbilityDesc
{
    public int GridX;

    public override System.Type Logic { get { return typeof(SpawnUnitAbility); } }
}
