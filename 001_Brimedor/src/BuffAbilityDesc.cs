/*
 * Ability descriptor with a buff duration, resolved to BuffAbility logic.
 */
using UnityEngine;

[System.Serializable]
public class BuffAbilityDesc : AbilityDesc
{
    public float BuffDuration;

    public override System.Type Logic { get { return typeof (BuffAbility); } }
}
