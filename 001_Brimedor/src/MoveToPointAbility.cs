/*
 * Walks a unit in a straight line to a target point or grid cell at the ability's Speed. For
 * trolls, IsValid only checks that the target cell is unreserved, and DoAction reserves it before
 * starting the coroutine. The coroutine sets facing and interpolates position each frame while
 * updating the visual. It then snaps the unit to the target, resets its facing and reports the
 * action finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TrollsModel;

public class MoveToPointAbility : Ability
{
	const float ChangeFacingThreshold = 0.1f;

	public override AbilityPriority Priority
	{
		get 
		{
			return AbilityPriority.Slave;
		}
	}

	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;

		// Dont reserve on the check, because we might reserve for another ability (teleportation)
		if (this.Unit is Troll && PausableSingleton<Stage>.Instance.Registry.IsReserved(args.Grid))
			return false;

		return true;
	}

	protected override void DoAction()
	{
		Troll troll = this.Unit as Troll;
		if (troll != null)
			PausableSingleton<Stage>.Instance.Registry.Reserve(Args.Grid, troll);

		StartPausableCoroutine(Action());
	}

	IEnumerator Action ()
	{
		Vector2 toPoint = Args.UsePosition ? Args.Position : Args.Grid;
		
		Vector2 fromPoint = this.Unit.Position;

		// Travel time is distance divided by speed; for example, 3 units at speed 1.5 takes 2 s. A
		// zero distance gives moveTime 0, so the loop is skipped.
		float moveTime = (toPoint - fromPoint).magnitude / Speed;

		if (Mathf.Abs(fromPoint.x - toPoint.x) > ChangeFacingThreshold)
			this.Unit.Facing = fromPoint.x < toPoint.x ? Facing.Right : Facing.Left;

		
		float time = 0;
		float initSpeed = Speed;
		while(time < moveTime)
		{
			float t = time / moveTime;
		
			this.Unit.Position = Vector2.Lerp(fromPoint, toPoint, t);

			if (Visual != null)
			{
				Visual.DoAction(this);
			}
			
			
			// Time is scaled by the current Speed relative to the start speed, so a mid-walk speed
			// change alters the remaining travel time.
			time += deltaTime * Speed / initSpeed;
			
			yield return null;
		}
		
		this.Unit.Position = toPoint;
		
		this.Unit.Position = toPoint;
		
		this.Unit.Facing = this.Unit.DefaultFacing;

		OnFinishedAction();
	}
}
