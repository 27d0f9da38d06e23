/*
 * Ability descriptor with a buff duration, resolved to EnrageAbility logic.
 */
using UnityEngine;

[System.Serializable]
public class EnrageAbilityDesc : AbilityDesc
{
  public float BuffDuration;

  public override System.Type Logic { get { return typeof (EnrageAbility); } }
}
