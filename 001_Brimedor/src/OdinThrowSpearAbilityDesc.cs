/*
 * Extends the attack descriptor with tiered and per-tile damage values, and overrides Logic to
 * OdinThrowSpearAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class OdinThrowSpearAbilityDesc : AttackAbilityDesc
{
    public int EpicentreDamage;
    public int NearDamage;
    public int FarDamage;
    public int TileDamage;

    public override System.Type Logic { get { return typeof (OdinThrowSpearAbility); } }
}
