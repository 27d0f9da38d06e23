/*
 * An ability that is always valid and whose action waits one frame in a pausable coroutine, then
 * reports the action finished. Interrupting defers to the base behaviour.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Gimp Show Off
/// </summary>
public class GimpShowOffAbility : Ability
{
    private enum State
    {
        Start,
        Move,
        Kill,
        Finished,
    }

    public override bool IsValid(AbilityArgs args)
    {
        return true;
    }

    protected override void DoAction()
    {
        StartPausableCoroutine(Action());
    }

    private IEnumerator Action()
    {
        yield return null;
        OnFinishedAction();
    }

    protected override void DoInterrupt()
    {
        base.DoInterrupt();
    }
}
