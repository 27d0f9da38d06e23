/*
 * Moves a unit along a parabolic jump to a target point or grid cell. For trolls, IsValid only
 * checks that the target grid is unreserved, and DoCast reserves it before the base cast. DoAction
 * starts the Action coroutine, which applies a SelfMoving buff and interpolates position, shadow
 * and depth each frame. At the end it snaps the unit to the target and restores its default facing
 * before reporting the action finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using TrollsModel;
using TrollsModel.Rules;

public class LeapAbility : Ability
{
	const float ChangeFacingThreshold = 0.1f;
	const float MinLeapDuration = 0.5f;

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

	protected override void DoCast()
	{
		Troll troll = this.Unit as Troll;
		if (troll != null)
			PausableSingleton<Stage>.Instance.Registry.Reserve(Args.Grid, troll);

		base.DoCast();
	}

	protected override void DoAction()
	{
		base.DoAction();

		StartPausableCoroutine(Action());
	}

	IEnumerator Action()
	{
		// A short or zero Duration is raised to 0.5 s, which also keeps t = time / duration from
		// dividing by zero.
		float duration = Mathf.Max(Duration, MinLeapDuration);

		this.Unit.Buffs.ApplyBuff(BuffEffectType.SelfMoving, duration, 0);
		
		Vector2 fromPoint = this.Unit.Position;
		Vector2 toPoint = Args.UsePosition ? Args.Position : Args.Grid;
		
		// Depth at landing comes from the snapped grid cell, even when the leap targets a free
		// position.
		Vector2 resToPoint = Vector2Helper.ToGrid(toPoint);

		float maxHeight = this.Unit.Rule.LeapHeight;

		// Facing changes only when horizontal travel exceeds 0.1 units, so a near-vertical leap
		// keeps its current facing.
		if (Mathf.Abs(fromPoint.x - toPoint.x) > ChangeFacingThreshold)
			this.Unit.Facing = fromPoint.x < toPoint.x ? Facing.Right : Facing.Left;
		
		float zFrom = this.Transform.position.z;
		float zTo = ZSorter.GetZ(resToPoint.y, (int)this.Unit.UnitRule.Layer, (int) resToPoint.x);

		float time = 0;
		float initSpeed = Speed;
		while(time < duration)
		{
			float t = time / duration;

			// Parabola that is zero at t = 0 and t = 1 and peaks halfway, where 4 * h * (0.5 -
			// 0.25) = h.
			float height = 4 * maxHeight * (t - t * t);
	
			Vector2 newPosition = Vector2.Lerp(fromPoint, toPoint, t);
			this.Unit.Position = newPosition + new Vector2(0, height);

			if (this.Unit.Settings != null)
				this.Unit.Settings.UpdateShadowPosition(newPosition);

			TransformHelper.SetZ(this.Transform, Mathf.Lerp(zFrom, zTo, t));

			// Elapsed time is scaled by the current Speed relative to the start speed, so doubling
			// Speed mid-leap halves the remaining flight time.
			time += deltaTime * Speed / initSpeed;

			yield return null;
		}
		
		this.Unit.Position = toPoint;

		this.Unit.Position = toPoint;
		
		this.Unit.Facing = this.Unit.DefaultFacing;

		OnFinishedAction();
	}
}
