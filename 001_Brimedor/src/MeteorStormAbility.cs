/*
 * Ability whose DoAction override only calls the base Ability behaviour.
 */
using UnityEngine;
				
public class MeteorStormAbility : Ability
{
    protected override void DoAction()
    {
        base.DoAction();
    }
}
