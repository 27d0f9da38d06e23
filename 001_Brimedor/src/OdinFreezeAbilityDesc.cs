/*
 * Ability descriptor with separate radius and duration values for ice and for freeze, resolved to
 * OdinFreezeAbility logic.
 */
using UnityEngine;
				
[System.Serializable]
public class OdinFreezeAbilityDesc : AbilityDesc
{
    public float IceRadius;
    public float IceDuration;
    public float FreezeRadius;
    public float FreezeDuration;

	public override System.Type Logic { get { return typeof (OdinFreezeAbility); } }
}
