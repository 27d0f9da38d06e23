/*
 * Plays only on the level named by levelName. Setup hides the unit button and the pause button.
 * The routine looks up the leftmost viking and waits initialWait seconds. If the current army
 * lists the unit, it shows the rock guide at grid while paused. It then brings back the pause
 * button, starts the lane and spell tips, and waits for the forced ultimate.
 */
using System;
using System.Collections;
using TrollsModel.Rules;
using Brimedor;
using System.Collections.Generic;
using UnityEngine;
using TrollsModel.TutorialRules;

namespace Brimedor.Tutorial
{
	public class RockTutorialStage :TutorialStage
	{
		
		[SerializeField]
		private float initialWait = 1.0f;
		
		[SerializeField, RuleNameAttribute(NamespaceType.Levels)]
		private string levelName = "Forest1_2";
		
		[SerializeField, RuleNameAttribute(NamespaceType.Units)]
		private string unitRule = "TrollRockShield";
		
		[SerializeField]
		private Vector2 grid = new Vector2(4, 2);

		protected override bool ShouldPlayThisTutorial (LevelRule levelRule)
		{
			return levelRule.Name == levelName;
		}
		
		protected override void SetupTutorial ()
		{
			SetUnitButtonActive(unitRule, false);
			SetPauseButtonActive(false);
		}

		/// <summary>
		/// Restores the pause button if the stage stops before the routine does.
		/// </summary>
		protected override void DoStopTutorial ()
		{
			base.DoStopTutorial ();
			SetPauseButtonActive(true);
		}
		
		protected override void StartTutorial ()
		{
			StartCoroutine(DoTutorial());
		}
		
		private IEnumerator DoTutorial()
		{
			var matcher = new UnitSideMatcher(UnitSide.Vikings, TargetingSelectionType.Left);
			Viking viking = PausableSingleton<Stage>.Instance.Registry.FindViking(matcher);
			
			yield return new WaitForSeconds(initialWait);
			
			// With the unit missing from the army, the guide is skipped and the stage goes
			// straight to the tips.
			if(Army.ArmyService.FindCurrentArmyData.Units.Contains(unitRule))
			{
				// Pause count goes up only around the guide, so play resumes once it closes.
				PausableSingleton<Pause>.Instance.PauseCount++;
				yield return StartCoroutine(ShowUnit("TUTORIAL_USE_ROCK_GUIDE", unitRule, grid, TutorialFocusRule.Default));
				PausableSingleton<Pause>.Instance.PauseCount--;
			}
			
			SetPauseButtonActive(true);
			
			StartCoroutine (ShowDefendLaneWithUnitTips ());
			StartCoroutine (ShowDefendLaneWithSpellsTips ());
			
			yield return StartCoroutine (ForceCurrentUltimate ());
		}
	}
}
