/*
 * Shows row and column highlight bars at the mouse's grid cell while the grid state machine has
 * the target flag, showing is not suppressed and the mouse is over the field. The targeting flags
 * of the dragged ability decide which bars appear. In every other frame, and at each level start
 * and end, both bars are hidden.
 */
using JetBrains.Annotations;
using Brimedor.StateMachine;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

#pragma warning disable 618 // Type or member is obsolete

public class GridHighlights : Singleton<GridHighlights> {

    [SerializeField]
    private FlagDesc targetFlag;
	[SerializeField]
	private GridHighlight gridColumnHighlight;
	[SerializeField]
	private GridHighlight gridRowHighlight;
	public bool SuppressShowing;
    [SerializeField]
    private FSMDesc gridFSM;

	public void HideHighlights() {
		if ( gridColumnHighlight ) {
			gridColumnHighlight.Hide();
		}
		if ( gridRowHighlight ) {
			gridRowHighlight.Hide();
		}
	}

	public void UpdateHighlights( float gridX, float gridY, TargetingFlag targetingFlag) {
		UpdateHighlight( gridColumnHighlight, gridX, gridY, targetingFlag, TargetingFlag.HighlightColumn );
		UpdateHighlight( gridRowHighlight, gridX, gridY, targetingFlag, TargetingFlag.HighlightRow );
	}

	private static void UpdateHighlight( GridHighlight highlight, float gridX, float gridY, TargetingFlag targetingFlag, TargetingFlag barFlag ) {
		// Every bit of barFlag must be set, so flags holding only HighlightRow place the row bar
		// and hide the column bar.
		if ( ( targetingFlag & barFlag ) == barFlag ) {
			highlight.Place( gridX, gridY );
		} else {
			highlight.Hide();
		}
	}

	[UsedImplicitly]
	public void Start() {
		// Falls back to shared highlight instances when none were assigned in the inspector.
		if ( gridRowHighlight == null ) {
			gridRowHighlight = GridHighlight.InstanceX;
		}
		if ( gridColumnHighlight == null ) {
			gridColumnHighlight = GridHighlight.InstanceY;
		}
		HideHighlights();
        Stage.LevelEndedEvent += (_, __) => { HideHighlights(); };
        Stage.LevelStartedEvent += (desc) => { HideHighlights(); };
	}

	private void Update() {
        if ( gridFSM != null && gridFSM.HasFlag(targetFlag) && !SuppressShowing && Layout.Instance.ContainsMouse()) {
			TargetingFlag flags = Drag.Instance.DraggedAbilityVisualFlags;
			Vector2 gridPosition = Layout.Instance.MouseToGrid();
			UpdateHighlights( gridPosition.x, gridPosition.y, flags );
		} else {
			HideHighlights();
		}
	}
}
