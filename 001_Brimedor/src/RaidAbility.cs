/*
 * Ability whose IsValid returns false even when the base check passes; its action waits one frame
 * and then finishes. SpeedUp and SpeedDown only toggle the speeded flag, and an interrupt clears
 * that flag before the base interrupt runs.
 */
using UnityEngine;
using System.Collections;

public class RaidAbility : Ability
{
		enum State
		{
			Start,
			FindTarget,
			MoveToTarget,
			Return,
			Finished
		}

		Vector2 idleGrid;
		
		bool speeded;
	
		public override bool IsValid(AbilityArgs args)
		{
			if (! base.IsValid(args))
					return false;
				
			return false;
		}
	
		void SpeedUp()
		{
			if (! speeded)
			{
				speeded = true;
			}
		}
	
		void SpeedDown()
		{
			if (speeded)
			{
				speeded = false;
			}
		}
	
		protected override void DoAction()
		{
			StartPausableCoroutine(Action());
		}

		IEnumerator Action ()
		{
			yield return null;

			OnFinishedAction();
		}
	
		protected override void DoInterrupt()
		{
			SpeedDown();
			base.DoInterrupt();
		}
}
