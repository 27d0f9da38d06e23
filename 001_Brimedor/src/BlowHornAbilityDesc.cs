/*
 * Ability descriptor with no settings whose Logic resolves to BlowHornAbility.
 */
using UnityEngine;

[System.Serializable]
public class BlowHornAbilityDesc : AbilityDesc
{
  public override System.Type Logic { get { return typeof (BlowHornAbility); } }
}
