/*
 * Singleton that gates grid interaction during tutorials in three modes: Open allows every cell,
 * Restricted allows only the cell given to ShowGridMarker, and Blocked allows none.
 * InteractionAllowed is false only while Blocked, and Clear or HideInteractionArea returns to
 * Open.
 */
using UnityEngine;

public class TutorialPanel : Singleton<TutorialPanel>
{
    private Vector2 SelectedGrid { get; set; }

    public bool InInteractionArea(Vector2 grid)
    {
        switch (interactionAreaState)
        {
            case InteractionAreaState.Restricted:
                // For example, after ShowGridMarker((2,3)), the cell (2,3) passes and (2,4) fails.
                return grid.Equals(SelectedGrid);
            case InteractionAreaState.Blocked:
                return false;
        }
        return true;
    }

    public void BlockInteractionArea()
    {
        interactionAreaState = InteractionAreaState.Blocked;
        HideGridMarker();
    }

    private void HideGridMarker()
    {
    }
    
    public void ShowGridMarker(Vector2 grid)
    {
        interactionAreaState = InteractionAreaState.Restricted;
        SelectedGrid = grid;
        
    }

    public void HideInteractionArea()
    {
        interactionAreaState = InteractionAreaState.Open;
        HideGridMarker();
    }

    public void Clear()
    {
        HideInteractionArea();
    }

    public bool InteractionAllowed()
    {
        return interactionAreaState != InteractionAreaState.Blocked;
    }

    enum InteractionAreaState
    {
        Open,
        Restricted,
        Blocked
    }

    private InteractionAreaState interactionAreaState = InteractionAreaState.Open;
}
