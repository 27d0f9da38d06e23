/*
 * Runs the level named by levelName. Setup saves and mutes the effects volume and hides the spell,
 * ultimate, recycle, mojo and pause buttons. The routine shows the welcome guide and restores the
 * volume when it closes. After 4-second waits it shows the spell guide and then the ultimate
 * guide, each with play paused. Two seconds later it calls KillAllVikings.
 */
using System.Collections;
using TrollsModel.Rules;
using Brimedor;
using System.Collections.Generic;
using UnityEngine;
using TrollsModel.TutorialRules;

namespace Brimedor.Tutorial
{
	public class SpellTutorialStage :TutorialStage
	{
		[SerializeField, RuleNameAttribute(NamespaceType.Levels)]
		private string levelName = "Tutorial1_1";
		
		[SerializeField, RuleNameAttribute(NamespaceType.Spells)]
		private string spellName = "TutorialPyroblast";
		
		[SerializeField, RuleNameAttribute(NamespaceType.Spells)]
		private string ultimateName = "TutorialRagnarok";
		
		[SerializeField]
		private Vector2 grid;
		
		
		
		/// <summary>
		/// Effects volume saved in SetupTutorial and written back after the welcome guide closes.
		/// </summary>
		private float soundVolume;

		protected override bool ShouldPlayThisTutorial (LevelRule levelRule)
		{
			return levelRule.Name == levelName;
		}
		
		protected override void SetupTutorial ()
		{
			// Saving before muting lets the welcome guide play without effect sounds and the level
			// get them back.
			soundVolume = Singleton<Sound>.Instance.SfxVolume;
			Singleton<Sound>.Instance.SfxVolume = 0;
			
			SetSpellButtonActive(spellName, false);
			SetUltimateButtonActive(ultimateName, false);
			SetRecycleButtonActive(false);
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
			yield return OpenGuide("TUTORIAL_WELCOME_GUIDE", GuidePosition.BottomLeft, true, true);
			yield return WaitForGuideToClose();
			
			
			Singleton<Sound>.Instance.SfxVolume = soundVolume;
			
			yield return WaitForSeconds(4.0f);

			// Each guide is wrapped in a pause count increment and decrement, so play halts only
			// while that guide runs.
			PausableSingleton<Pause>.Instance.PauseCount++;
			yield return StartCoroutine(ShowSpellTutorial("TUTORIAL_USE_SPELL_GUIDE", spellName, grid));
			PausableSingleton<Pause>.Instance.PauseCount--;
			
			yield return WaitForSeconds(4.0f);
			PausableSingleton<Pause>.Instance.PauseCount++;
			yield return StartCoroutine(ShowUltimateTutorial(ultimateName, "TUTORIAL_USE_ULTIMATE_GUIDE", GuidePosition.BottomLeft));
			PausableSingleton<Pause>.Instance.PauseCount--;
			
			yield return WaitForSeconds(2.0f);
			KillAllVikings ();
		}
	}
}
