/*
 * Ability descriptor with ice and freeze durations, resolved to FreezeVikingsAbility logic.
 */
using UnityEngine;
				
[System.Serializable]
public class FreezeVikingsAbilityDesc : AbilityDesc
{
    public float IceDuration;
    public float FreezeDuration;

    public override System.Type Logic { get { return typeof(FreezeVikingsAbility); } }
}
