using System.Collections;
using UnityEngine;

/// <summary>
/// Used by units.
/// Hides the unit for a short duration of time.
/// </summary>
public class HideAbility : Ability
{
    public override bool IsValid(AbilityArgs args)
    {
        if (!base.IsValid(args)) return false;

        // Can only be cast when the base checks pass and a target exists.
        return HasTarget();
    }

    protected override void DoCast()
    {
        base.DoCast();

        // Hidden from cast time, before the action starts.
        Unit.Hidden = true;
    }

    protected override void DoAction()
    {
        base.DoAction();

        StartPausableCoroutine(Action());
    }

    private IEnumerator Action()
    {
        // Stays hidden for exactly one more frame after the action begins.
        yield return null;

        // Unhide
        Unit.Hidden = false;

        OnFinishedAction();
    }
}
