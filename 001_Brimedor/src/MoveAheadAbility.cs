/*
 * Moves a unit forward every frame and dodges blocking tiles with a three-state machine that
 * persists across DoAction calls. While Advancing, each time the unit's left edge enters a new
 * grid cell, it scans for a viking-blocking tile in that cell. If one is found, the unit waits one
 * second and then slides toward a neighbouring lane while still moving forward. On reaching that
 * lane it returns to Advancing. IsValid accepts every request.
 */
using UnityEngine;
using System.Linq;
using TrollsModel;

public class MoveAheadAbility : Ability {
	SwapLaneState state;
	float swapDelay;
	Vector2 targetLaneSwapPosition;
	Vector2 lastGrid;

	SwapLaneState State {
		get {
			return state;
		}

		set {
			state = value;
		}
	}

	public override bool IsValid (AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction ()
	{
		// If there is a blocking tile in front of the unit in its lane, move to another lane
		if (State == SwapLaneState.Advancing) {
			var leftGrid = Vector2Helper.ToGrid(new Vector2(this.Unit.Bounds.xMin, this.Unit.Bounds.y));
			// The registry scan runs only when the left-edge cell differs from the last cell
			// checked, not on every frame.
			if (!lastGrid.Equals(leftGrid)) {
				lastGrid = leftGrid;
			
				bool cantMove = PausableSingleton<Stage>.Instance.Registry.FindVikings(Matchers.AllUnitsInGridMatcher).Any(entry => {
					return entry.Grid.Equals(leftGrid) && entry.UnitRule.Tile != null && entry.UnitRule.Tile.BlockVikings;
				});
				
				if (cantMove) {
					State = SwapLaneState.Waiting;
					swapDelay = 1.0f;
					targetLaneSwapPosition = this.Unit.Position;
					// The target x is one cell ahead in the facing direction; the swap step below
					// reads only the y.
					targetLaneSwapPosition.x += this.Unit.Facing == Facing.Right ? 1 : -1;
					// Edge lanes have a single neighbour: lane 0 goes to lane 1, and the last lane
					// (TotalSize.y - 1) goes one lower. Inner lanes pick up or down at random.
					if (leftGrid.y == 0) {
						targetLaneSwapPosition.y = new Vector2(0, 1).y;
					} else if (leftGrid.y == PausableSingleton<Stage>.Instance.TotalSize.y - 1) {
						targetLaneSwapPosition.y = new Vector2(0, PausableSingleton<Stage>.Instance.TotalSize.y -2).y;
					} else {
						int rand = Random.value > 0.5f ? 1 : -1;
						targetLaneSwapPosition.y = new Vector2(0, leftGrid.y + rand).y;
					}
					Unit.Settings.PausableAnimation.Stop();
				}
			}
		}
		
		if (State == SwapLaneState.Waiting) {
			// Counts down the 1.0 s delay; forward movement is suspended for as long as the state
			// stays Waiting.
			swapDelay -= deltaTime;
			if (swapDelay <= 0) {
				swapDelay = 0;
				State = SwapLaneState.Swapping;
				Unit.Settings.PausableAnimation.ActiveAbilityOnCooldown = false;
			}
		}
		
		// Normal advancing, also during swap
		if (State != SwapLaneState.Waiting) {
			// Runs in both Advancing and Swapping, so a lane change moves the unit diagonally.
			Unit.Position += (Unit.Facing == Facing.Left ? -Vector2.right : Vector2.right) * Speed * deltaTime;
		}
		
		// Swap lane part
		if (State == SwapLaneState.Swapping) {
			var distance = (targetLaneSwapPosition.y - Unit.Position.y);
			var moveDistance = Speed * deltaTime;
			// Snaps to the lane once the remaining gap is smaller than this frame's step, so it
			// cannot overshoot; for example, a gap of 0.03 with a step of 0.05 lands exactly.
			if (Mathf.Abs(distance) < moveDistance){
				Unit.Position = new Vector2(Unit.Position.x, targetLaneSwapPosition.y);
				State = SwapLaneState.Advancing;
				targetLaneSwapPosition = Vector2.zero;
			} else {
				Unit.Position = new Vector2(Unit.Position.x, Unit.Position.y + moveDistance * Mathf.Sign(distance));
			}
		}

		// The visual is updated only while the unit is moving, not during the wait.
		if (State == SwapLaneState.Swapping || State == SwapLaneState.Advancing)
		{
			if (Visual)
			{
				Visual.DoAction(this);
			}
		}
	}
	
	enum SwapLaneState {
		Advancing,
		Waiting,
		Swapping
	}
}
