/*
 * Drops the unit this unit carries, but only when the visual is a DropUnitVisual. A pausable
 * coroutine plays the drop, detaches the carried unit, switches its AI to "Dropped", expires its
 * "Carried" buff and finishes the action.
 */
using System.Collections;
using UnityEngine;

public class DropUnitAbility : DefaultAbility
{
    protected override void DoAction()
    {
        var dropUnitVisual = Visual as DropUnitVisual;
        if (dropUnitVisual != null)
        {
            StartPausableCoroutine(Action(dropUnitVisual));
        }
    }

    IEnumerator Action(DropUnitVisual dropUnitVisual)
    {
        Unit attachedUnit = Unit.AttachedUnit;

        DroppedUnitVisual droppedUnitVisual = attachedUnit.GetComponentInChildren<DroppedUnitVisual>();
        if(droppedUnitVisual != null)
        {
            // The carried unit's own drop animation runs alongside and is not awaited; only the
            // carrier's drop is waited on before detaching.
            StartCoroutine(droppedUnitVisual.Drop());
        }

        yield return StartCoroutine(dropUnitVisual.DropAttachedUnit());

        Unit.DetachUnit();
        attachedUnit.AI.ActiveAIName = "Dropped";
        attachedUnit.Buffs.ExpireBuff("Carried");

        OnFinishedAction();
    }
}
