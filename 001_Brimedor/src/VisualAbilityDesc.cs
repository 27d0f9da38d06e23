/*
 * Ability descriptor with no settings whose Logic resolves to VisualAbility.
 */
using UnityEngine;

[System.Serializable]
public class VisualAbilityDesc : AbilityDesc
{
    public override System.Type Logic { get { return typeof(VisualAbility); } }
}
