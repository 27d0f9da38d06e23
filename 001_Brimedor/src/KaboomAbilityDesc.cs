/*
 * Ability descriptor with an epicentre offset and tiered explosion damage, resolved to
 * KaboomAbility logic.
 */
using UnityEngine;

[System.Serializable]
public class KaboomAbilityDesc : AbilityDesc
{
    public int EpicenterOffset;
    public int EpicentreDamage;
    public int NearDamage;
    public int FarDamage;

    public override System.Type Logic { get { return typeof(KaboomAbility); } }
}
