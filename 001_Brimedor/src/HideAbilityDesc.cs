/*
 * Ability descriptor with armor and a hidden timeout, resolved to HideAbility logic.
 */
using UnityEngine;

[System.Serializable]
public class HideAbilityDesc : AbilityDesc
{
  public int Armor;
  public float HiddenTimeout;

  public override System.Type Logic { get { return typeof (HideAbility); } }
}
