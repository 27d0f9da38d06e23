/*
 * Guides placing the configured unit against the two leftmost vikings on any level listed in
 * levelNames, while ForceCurrentUltimate runs alongside. For the leftmost viking whose lane holds
 * no troll, it waits until that viking reaches warningLane. It then points a drag hand from the
 * unit slot to the first free cell of that lane and pauses play if the viking reaches forceLane
 * before the unit is placed. After the unit is ready again, the same steps repeat for the next
 * leftmost viking, skipping the first. Lane and spell tips start at the end.
 */
using System;
using System.Linq;
using System.Collections;
using TrollsModel.Rules;
using Brimedor;
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class FreeUltimateTutorialStage :TutorialStage
	{
		[SerializeField]
		private int warningLane;
		
		[SerializeField]
		private int forceLane;
		
		[SerializeField, RuleNameAttribute(NamespaceType.Levels)]
		private List<string> levelNames = new List<string>{"Forest1_4", "Forest1_5"};
		
		[SerializeField, RuleNameAttribute(NamespaceType.Units)]
		private string unitRule = "TrollSlingshotMulti";

		protected override bool ShouldPlayThisTutorial (LevelRule levelRule)
		{
			return levelNames.Contains(levelRule.Name);
		}

		protected override void SetupTutorial ()
		{
		}
		
		protected override void DoStopTutorial ()
		{
		}

		protected override void StartTutorial ()
		{
			StartCoroutine(DoTutorial());
		}
		
		private IEnumerator DoTutorial()
		{
			StartCoroutine(ForceCurrentUltimate ());
			
			Viking closestViking = null;
			while(PausableSingleton<Stage>.Instance.Fight && closestViking == null)
			{
				closestViking = PausableSingleton<Stage>.Instance.Registry.FindViking(Matchers.LeftmostVikingInGridMatcher);
				yield return null;
			}
			Vector2 grid = closestViking.Grid;
			// The grid's y component is the lane, so a viking at grid (7, 2) is in lane 2.
			int lane = (int)grid.y;
			
			if(!IsLaneDefended(lane))
				yield return StartCoroutine(ShowUnitThenForce(unitRule, closestViking));
			
			// Waits until IsReady reports the unit again before the second viking is looked up.
			while(!IsReady(unitRule))
				yield return null;
			
			Viking nextClosestViking = null;
			UnitSide side = UnitSide.Vikings;
			TargetingSelectionType type = TargetingSelectionType.Left;
			// The first viking is put in the ignore list so the matcher cannot return it again.
			var ignored = new List<Unit>{closestViking};
			var noExtraLanes = new List<int>{lane};
			var matcher = new UnitSideMatcher(side, type, null, ignored, noExtraLanes);
			while(PausableSingleton<Stage>.Instance.Fight && nextClosestViking == null)
			{
				nextClosestViking = PausableSingleton<Stage>.Instance.Registry.FindViking(matcher);
				yield return null;
			}
			lane = (int)nextClosestViking.Grid.y;
			
			if(!IsLaneDefended(lane))
				yield return StartCoroutine(ShowUnitThenForce(unitRule, nextClosestViking));
			
			
			
			
			StartCoroutine (ShowDefendLaneWithUnitTips ());
			StartCoroutine (ShowDefendLaneWithSpellsTips ());
		}

		private bool IsLaneDefended(int lane)
		{
			var allTrolls = PausableSingleton<Stage>.Instance.Registry.FindTrolls(Matchers.AllTrollsInGridMatcher);
			// A lane counts as defended as soon as any troll in the grid has that y coordinate.
			return allTrolls.Any(t => t.Grid.y == lane);
		}

		IEnumerator ShowUnitThenForce (string unitName, Viking viking)
		{
			UnityEngine.Debug.Log("ShowUnitThenForce: " + unitRule + " for " + viking, viking);
			
			// Starts at the grid's leftmost column in the viking's lane and steps right past
			// reserved cells. For example, if columns 0 and 1 are reserved, the target becomes
			// column 2.
			var grid = new Vector2(PausableSingleton<Stage>.Instance.GridRect.xMin, viking.Grid.y);
        	while(PausableSingleton<Stage>.Instance.Registry.IsReserved(grid))
        		grid.x++;
			
			while(viking.Grid.x > warningLane)
				yield return null;
			
			LimitInteractionArea(grid);
			

			// ensure mojo available
	        yield return StartCoroutine(DoEnsureMojoAvailable(UnitService.GetCost(unitName)));
			
			yield return ShowTutorialAtUnit(unitName, false, false, null, false, null);
			yield return new WaitForSeconds(0.5f);
			SetUnitButtonActive(unitName, true);
			yield return new WaitForSecondsOrFunc(1.0f, () => !IsReady(unitName));
         
			// The free cell is searched again because cells may have become reserved while the
			// guide was shown.
			while(PausableSingleton<Stage>.Instance.Registry.IsReserved(grid))
        		grid.x++;
			
			LimitInteractionArea(grid);
			DragHandFromUnitSlotToGrid(unitName, grid);
			
			// While the unit stays ready, mojo is topped up each frame. Once the viking is at or
			// left of forceLane, play is paused with the guide until the unit is placed.
			while(IsReady(unitName))
			{
				yield return StartCoroutine(DoEnsureMojoAvailable(UnitService.GetCost(unitName)));
				
				yield return null;
				
				if(viking != null)
					if(viking.Grid.x <= forceLane)
					{
						PausableSingleton<Pause>.Instance.PauseCount++;
						yield return ShowTutorialAtUnit(unitName, true, false, null, false, null);
						while(IsReady(unitName))
						{
							
							yield return null;
						}
						PausableSingleton<Pause>.Instance.PauseCount--;
					}
			}
			
			CloseGuide();
			ClearAllTutorial();
		}
	}
}
