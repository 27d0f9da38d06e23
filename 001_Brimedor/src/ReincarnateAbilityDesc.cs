/*
 * Ability descriptor naming a reincarnation UnitDesc and an array of Vector2 offsets, resolved to
 * ReincarnateAbility logic.
 */
using UnityEngine;
				
[System.Serializable]
public class ReincarnateAbilityDesc : AbilityDesc
{
    public UnitDesc Reincarnation;
    public Vector2[] Offsets;

    public override System.Type Logic { get { return typeof (ReincarnateAbility); } }
}
