/*
 * Ability subclass whose DoAction override only calls the base behaviour.
 */
using UnityEngine;

public class ToggleAbility : Ability
{
    protected override void DoAction()
    {
        base.DoAction();
    }
}
