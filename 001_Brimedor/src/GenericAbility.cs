using UnityEngine;

/// <summary>
/// Generic - TEST CODE
/// </summary>
public class GenericAbility : Ability
{
    protected override void DoAction()
    {
        // Only logs; it never calls OnFinishedAction.
        Debug.Log("DoAction()", this);
    }
}
