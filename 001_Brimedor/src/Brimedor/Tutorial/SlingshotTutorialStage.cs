/*
 * Teaches unit placement and mojo collection on the level named by levelName. Setup hides the
 * unit, mojo and pause controls. The routine records the leftmost viking, waits initialWait
 * seconds and, if the army has the unit, shows the unit guide while paused. It then waits for that
 * viking to die, harvests its mojo reward where it fell and, still paused, focuses on the mojo
 * display with a guide. The pause button and tips then return, ending with the forced ultimate.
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
	public class SlingshotTutorialStage :TutorialStage
	{
		[SerializeField]
		private GameObject mojoPrefab;
		
		[SerializeField]
		private float initialWait = 1.0f;
		
		[SerializeField, RuleNameAttribute(NamespaceType.Levels)]
		private string levelName = "Forest1_1";
		
		[SerializeField, RuleNameAttribute(NamespaceType.Units)]
		private string unitRule = "TrollSlingshotMulti";
		
		[SerializeField]
		private Vector2 grid = new Vector2(0, 2);
		
		[SerializeField]
		private int mojoDiameter = 300;

		protected override bool ShouldPlayThisTutorial (LevelRule levelRule)
		{
			return levelRule.Name == levelName;
		}
		
		protected override void SetupTutorial ()
		{
			SetUnitButtonActive(unitRule, false);
			SetMojoActive(false);				
			SetPauseButtonActive(false);
		}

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
			
			if(Army.ArmyService.FindCurrentArmyData.Units.Contains(unitRule))
			{
				PausableSingleton<Pause>.Instance.PauseCount++;
				yield return StartCoroutine(ShowUnit("TUTORIAL_USE_SLINGSHOT_GUIDE", unitRule, grid, TutorialFocusRule.Default));
				PausableSingleton<Pause>.Instance.PauseCount--;
			}
			
			yield return WaitUntilUnitIsDead(viking);
			// Position and reward are read from the dead viking before the one-second wait, so the
			// harvest starts where it died.
			Vector2 position = viking.Position;
			int amount = viking.Rule.Enemy.MojoReward;
			
			yield return WaitForSeconds(1.0f);
			
			PausableSingleton<Pause>.Instance.PauseCount++;
			// ShowMojo runs with the pause count raised, so play stays halted through the harvest,
			// focus and guide.
			yield return StartCoroutine(ShowMojo(position, amount));
			PausableSingleton<Pause>.Instance.PauseCount--;
			
			SetPauseButtonActive(true);
			
			StartCoroutine (ShowDefendLaneWithUnitTips ());
			StartCoroutine (ShowDefendLaneWithSpellsTips ());
			yield return StartCoroutine (ForceCurrentUltimate ());
		}
		
		/// <summary>
		/// Spawns the harvest effect and turns the mojo display back on. After half a second it
		/// narrows the focus to mojoDiameter, keeping the default start size and timings, then
		/// opens the mojo guide once the focus completes.
		/// </summary>
		private IEnumerator ShowMojo(Vector3 position, int amount)
		{
			Singleton<MojoEffectManager>.Instance.Harvest(position, amount);
			
			SetMojoActive(true);
			
			yield return new WaitForSeconds(0.5f);
			ShowTutorialAtMojo(false, false,
			                   new TutorialFocusRule{Diameter = mojoDiameter, 
															StartDiameter = TutorialFocusRule.Default.StartDiameter,
			                       							StartDuration = TutorialFocusRule.Default.StartDuration,
			                       							EndDuration = TutorialFocusRule.Default.EndDuration,
			                       }, false);
			
			yield return WaitForFocusToComplete();
			yield return OpenGuide("TUTORIAL_MOJO_GUIDE", GuidePosition.BottomRight, true, false);
			
			yield return WaitForGuideToClose();
			Singleton<TutorialFocus>.Instance.FinishStart();
		}
	}
}
