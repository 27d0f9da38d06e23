/*
 * Each frame, checks whether FindUndefendedLane(2) returns a lane of zero or more while exactly
 * one troll matching BruteName is registered. Once both hold, it blocks and pauses play, limits
 * input to column 0 of that lane and waits for any troll's active ability to fire, then clears the
 * tutorial and resumes. ShouldPlayThisTutorial returns false for every level.
 */
using System.Linq;
using System.Collections;
using TrollsModel.Rules;
using Brimedor;
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class BruteTutorialStage :TutorialStage
	{
		private const string BruteName = "TrollFighterBrute";
		private readonly UnitNameMatcher BruteMatcher = new UnitNameMatcher(UnitSide.Trolls, BruteName);
		
		protected override bool ShouldPlayThisTutorial (LevelRule levelRule)
		{
			return false;
		}
		
		protected override void StartTutorial()
		{
			StartPausableCoroutine(DoTutorial());
		}
		
		private IEnumerator DoTutorial()
		{
			while(true)
			{
				int lane = FindUndefendedLane(2);
				if(lane >= 0)
				{
					List<Troll> brutes = PausableSingleton<Stage>.Instance.Registry.FindTrolls(BruteMatcher).ToList();
					if(brutes.Count == 1)
					{
						BlockInteractionArea();
						PauseGameplay();
						
						LimitInteractionArea(new Vector2(0,lane));
						bool fired = false;
						// The handler sets a captured local, so the loop below sees the change on
						// a later frame.
						MainGuiConnect.TrollActiveAbilityFired += delegate (Troll arg1, Vector2 arg2) {
							fired = true;
						};
						while(!fired)
							yield return null;
						
						
						ClearAllTutorial();
						ResumeGameplay();
						yield break;
					}
				}
				
				yield return null;
			}
		}
	}
}
