/*
 * Turns pointer events on the playfield into static input events, gated on the object being active
 * and enabled and on one of the listed input states being current. A press or release over the
 * field raises FieldPressed or FieldReleased with the world position; anywhere else it raises
 * BackgroundPressed or BackgroundReleased. While pressed, Update raises GridDragged each time the
 * pointer enters a new grid cell. OnDrag raises GridHover without those checks.
 */
using System;
using Brimedor;
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;

public class FieldInput : Singleton<FieldInput> {
    public static event Action<Vector2> FieldPressed;
    public static event Action<Vector2> FieldReleased;
    public static event Action<Vector2> GridDragged;
    public static event Action<Vector2> GridHover;

    public static event Action BackgroundPressed;
    public static event Action BackgroundReleased;

    private bool pressing;


    [SerializeField]
    private FSMStates inputStateNames;

    /// <summary>
    /// Last cell reported; (-1,-1) marks that no drag is in progress.
    /// </summary>
    private Vector2 lastGridDrag = new Vector2(-1f, -1f);

    private void Update() {
        if (!pressing) {
            return;
        }

        if (!GameObject.activeInHierarchy || !enabled || !inputStateNames.IsCurrent) {
            return;
        }

        Vector2 gridPos = Layout.Instance.MouseToGrid().ToGrid();
        if (gridPos.Equals(lastGridDrag)) {
            return;
        }

        lastGridDrag = gridPos;

        if (GridDragged != null) {
            GridDragged(gridPos);
        }
    }

    public void OnHover(bool isDown) {
        if (GridHover != null) {
            Vector2 gridPos = Layout.Instance.MouseToGrid();
            GridHover(gridPos);
        }
    }

    public void OnPointerDown(BaseEventData eventData) {
        OnPress(true);
    }

    public void OnDrag(BaseEventData eventData) {
        OnHover(true);
    }
        
    public void OnPointerUp(BaseEventData eventData) {
        OnPress(false);
    }

    private void OnPress(bool isDown) {
        // Set before the checks, so the pressed state follows the pointer even when the event
        // itself is ignored.
        pressing = isDown;

        if (!GameObject.activeInHierarchy || !enabled || !inputStateNames.IsCurrent) {
            return;
        }
            
        if (Layout.Instance.ContainsMouse()) {
            Vector2 worldPos = Layout.Instance.MouseToWorld();
            if (isDown) {
                // Seeds the drag with the pressed cell so Update stays quiet until the pointer
                // leaves it: pressing in (2,3) and then moving to (3,3) reports only (3,3).
                lastGridDrag = worldPos.ToGrid();
                if (FieldPressed != null) {
                    FieldPressed(worldPos);
                }
            } else {
                lastGridDrag = new Vector2(-1f, -1f);
	            if (FieldReleased != null) {
	                FieldReleased(worldPos);
	            }
	        }
        } else {
            if (isDown) {
                if (BackgroundPressed != null) {
                    BackgroundPressed();
                }
            } else {
                if (BackgroundReleased != null) {
                    BackgroundReleased();
                }
            }
        }
    }
}
