/*
 * Knocks a unit toward Args.Position over Args.Duration seconds. The unit's position moves in a
 * straight line while only the visual transform is lifted along an arc up to Args.Height. The
 * KnockedBack flag prevents overlap, so a knockback requested during another one finishes at once.
 * Without a Visual it logs an error and finishes without moving.
 */
using UnityEngine;
using System.Collections;

public class MoveKnockbackAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction()
	{
		if (this.Unit.KnockedBack)
		{
			OnFinishedAction();
		}
		else
		{
			StartPausableCoroutine(Action());
		}
	}

	IEnumerator Action ()
	{
		this.Unit.KnockedBack = true;
		Vector2 fromPoint = this.Unit.Position;
		Vector2 toPoint = Args.Position;
		
		float moveTime = Args.Duration;
		float maxHeight = Args.Height;
		

		if (Visual != null)
		{
			Vector3 localPosition = Visual.Transform.localPosition;
			
			float time = 0;
			while(time < moveTime)
			{
				float t = time / moveTime;
				
				float height = 4 * maxHeight * (t - t * t);
				
				this.Unit.Position = Vector2.Lerp(fromPoint, toPoint, t);

				Visual.Transform.localPosition = localPosition + Vector3.up * height;
				
				Visual.DoAction(this);
				
				time += Time.deltaTime;
				
				yield return null;
			}
			
			// Restores the saved local offset so the visual ends at its original height.
			Visual.Transform.localPosition = localPosition;
			
			this.Unit.Position = toPoint;
			
			this.Unit.Facing = this.Unit.DefaultFacing;
		}
		else
		{
			Log.Error("Ability", ErrorCode.NullReference, this.Unit.Name + " has null Visual during Knockback.", this);
		}

		OnFinishedAction();

		// The flag is cleared only after OnFinishedAction, so it is still set while that call
		// runs.
		this.Unit.KnockedBack = false;
	}
}
