/*
 * Ability descriptor naming a UnitDesc, resolved to HideBehindAbility logic.
 */
using System;
using UnityEngine;


[Serializable]
public class HideBehindAbilityDesc : AbilityDesc
{
    public UnitDesc Unit;

    public override Type Logic { get { return typeof (HideBehindAbility); } }
}
