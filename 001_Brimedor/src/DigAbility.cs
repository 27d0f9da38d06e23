using UnityEngine;

/// <summary>
/// Dig - Deheva Marksman
/// While dug in the unit is hidden.
/// </summary>
public class DigAbility : Ability
{
    protected override void DoCast()
    {
        base.DoCast();
    }

    protected override void DoAction()
    {
        base.DoAction();
        // Dig underground.
        Unit.Hidden = true;
    }
}
