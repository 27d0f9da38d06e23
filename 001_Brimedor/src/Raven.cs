/*
 * Moves and animates a raven sprite. MoveToPoint shows the flying renderer, faces the direction of
 * travel and lerps to the target over distance divided by speed seconds. It then snaps to the
 * target and turns back to StandFacing. HoverOver shows the hover renderer for a given time.
 * Facings are relative to PrefabFacing, and any other facing flips the x scale.
 */
using System.Collections;
using TrollsModel;
using UnityEngine;

public class Raven : PausableBehaviour {
	/// <summary>
	/// Horizontal moves of 0.1 or less keep the current facing, so near-vertical flights do not
	/// flip the sprite.
	/// </summary>
	private const float changeFacingThreshold = 0.1f;

	public Facing PrefabFacing;
	public Facing StandFacing;
	public Renderer Fly;
	public Renderer Hover;

	private void SetFacing(Facing facing) {
		if (facing == PrefabFacing) {
			Transform.localScale = Vector3.one;
		}
		else {
			Transform.localScale = new Vector3(-1, 1, 1);
		}
	}

	public override void Awake() {
		base.Awake();
		SetFacing(StandFacing);

		SetFlyState();
	}

	private void Start() {
		TransformHelper.SetZ(Transform, ZSorter.GetFrontZ());
	}

	private void SetFlyState() {
		Fly.enabled = true;
		Hover.enabled = false;
	}

	private void SetHoverState() {
		Fly.enabled = false;
		Hover.enabled = true;
	}

	public IEnumerator MoveToPoint(Vector2 toPoint, float speed) {
		SetFlyState();

		Vector2 fromPoint = Transform.position;
		// For example, 5 units at speed 2.5 take 2 s.
		float moveTime = (toPoint - fromPoint).magnitude / speed;

		// update facing
		if (Mathf.Abs(fromPoint.x - toPoint.x) > changeFacingThreshold) {
			Facing moveFacing;
			if (fromPoint.x < toPoint.x) {
				moveFacing = Facing.Right;
			}
			else {
				moveFacing = Facing.Left;
			}

			SetFacing(moveFacing);
		}

		float time = 0f;
		while (time < moveTime) {
			float t = time / moveTime;
			TransformHelper.SetXY(Transform, Vector2.Lerp(fromPoint, toPoint, t));
			time += deltaTime;
			yield return null;
		}
		// The last lerp step has t below 1, so this snap makes it arrive exactly.
		TransformHelper.SetXY(transform, toPoint);

		// restore facing
		SetFacing(StandFacing);
	}

	public IEnumerator HoverOver(float seconds) {
		SetHoverState();
		yield return WaitForSeconds(seconds);
	}
}
