/*
 * Plays only on the level named by levelName. Setup turns off the unit button and the pause
 * button. After initialWait seconds, if the current army lists the unit, the unit guide is shown
 * at grid while the game is paused. Then the pause button comes back and the lane and spell tip
 * coroutines start beside the forced ultimate.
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
	public class EmmaTutorialStage :TutorialStage
	{
		
		[SerializeField]
		private float initialWait = 1.0f;
		
		[SerializeField, RuleNameAttribute(NamespaceType.Levels)]
		private string levelName = "Forest1_3";
		
		[SerializeField, RuleNameAttribute(NamespaceType.Units)]
		private string unitRule = "TrollEmmaTrilane";
		
		[SerializeField]
		private Vector2 grid = new Vector2(0, 2);
		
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
		/// Stopping early puts back the pause button that SetupTutorial turned off.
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
			yield return new WaitForSeconds(initialWait);
			
			if(Army.ArmyService.FindCurrentArmyData.Units.Contains(unitRule))
			{
				// The pause count is raised before the guide and lowered after it, so pauses
				// requested elsewhere stay counted.
				PausableSingleton<Pause>.Instance.PauseCount++;
				yield return StartCoroutine(ShowUnit("TUTORIAL_USE_EMMA_GUIDE", unitRule, grid, TutorialFocusRule.Default));
				PausableSingleton<Pause>.Instance.PauseCount--;
			}
			
			SetPauseButtonActive(true);
			
			StartCoroutine (ShowDefendLaneWithUnitTips ());
			StartCoroutine (ShowDefendLaneWithSpellsTips ());
			
			// The routine ends when ForceCurrentUltimate finishes; the two tip coroutines keep
			// running on their own.
			yield return StartCoroutine (ForceCurrentUltimate ());
		}
	}
}
