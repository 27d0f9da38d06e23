/*
 * Drives the campaign screen. When the scene's state machine enters this panel's state, it reads
 * the CampaignRule from the FSM stack context and picks the saved current stage, or the campaign's
 * first level if there is none. It resolves that stage to a level, chapter and campaign, and hands
 * the campaign and chapter to CampaignController. It then refreshes the title, the chapter arrows
 * and the chapter counter bar. The arrows step through Levels.GetPrevious/GetNext, and moving
 * forward is gated by building level and chapter availability. UpdateUI reads
 * CampaignController.Instance.CampaignChapter, so the controller must be updated before it runs.
 */
using Brimedor.StateMachine;
using System;
using System.Collections.Generic;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brimedor.Campaign {
	public class CampaignPanel : AbstractStateSingleton<CampaignPanel> {
		[SerializeField] private GameObject content;
		[SerializeField] private LocalizedText title;
		[SerializeField] private ButtonContent leftButton;
		[SerializeField] private ButtonContent rightButton;
		[SerializeField] private GameObject chapterCounterPrefab;
		[SerializeField] private RectTransform chapterCounterContent;
		[SerializeField] private RectTransform chapterCounterSelection;
		
		/// <summary>
		/// Pooled counter objects, one per chapter of the shown campaign; they are returned to the
		/// pool and the list is cleared on every UpdateBar.
		/// </summary>
		private readonly List<GameObject> chapterCounters = new List<GameObject>();

		protected override void Initialize() {
			base.Initialize();
			// Closing the panel while the SelectStage tutorial step is current also finishes that
			// tutorial.
			if(CloseButton != null) {
				CloseButton.AddListener(FinishSelectStage);
			}
			this.leftButton.AddListener(OnPreviousChapter);
			this.rightButton.AddListener(OnNextChapter);
			this.UpdateFSMState(Scene.State);
		}

		private void FinishSelectStage() {
			if(Tutorials.IsCurrentTutorialActionId(LocationType.Campaign, ActionId.SelectStage)) {
				Tutorials.FinishCurrentTutorial();
			}
		}

		public void UpdateFSMState(FSMState state) {
			if(this.BackButton != null) {
				this.BackButton.FSMState = state;
			}
			if(this.CloseButton != null) {
				this.CloseButton.FSM = state.FSM;
			}
		}

		/// <summary>
		/// Changes on other FSMs are ignored. Content is hidden whenever the scene state is not
		/// this state, and on entering it plays the tutorial and records the view under the
		/// campaign name, or null if the context is not a CampaignRule.
		/// </summary>
		protected override void OnStateChanged(FSMDesc fsmDescriptor, StateDesc stateDesc) {
			if(Scene.State.FSM != fsmDescriptor) {
				return;
			}
			bool toggle = Scene.State.Is(fsmDescriptor, stateDesc);
			object context = FSMStack.GetContext(Scene.State);
			// The "as" cast yields null for any other context type; Toggle then shows the content
			// but logs an error and skips the layout.
			CampaignRule campaignRule = context as CampaignRule;
			this.Toggle(toggle, campaignRule);
			
			if(!toggle) {
				return;
			}
			PlayTutorial();
			GameProgress.Instance.AddLocationViewed(Location, campaignRule != null ? campaignRule.Name : null);
		}

		public override void DoAction(TutorialRule tutorial, TutorialActionRule action) {
			switch(action.Id) {
			case ActionId.Close:
				this.ShowTutorialAtCloseButton(null, action, tutorial.TextLocalizationKey);
				break;
			case ActionId.SelectStage:
				// Lays out the chapter holding the tutorial's stage before CampaignController
				// places the tutorial pointer on it. Other action ids do nothing.
				UpdateLayout(action.Entity);
				CampaignController.Instance.ShowTutorialAtStage(action.Entity, action, tutorial.TextLocalizationKey);
				break;
			}
		}

		/// <summary>
		/// Left empty: visibility is handled by the two-argument overload, which needs the campaign
		/// rule.
		/// </summary>
		protected override void Toggle(bool toggle) {
		}

		private void Toggle(bool toggle, CampaignRule campaignRule) {
			content.SetActive(toggle);
			if(toggle) {
				if(campaignRule == null) {
					Log.ErrorNullRef("Campaign", "CampaignRule", this);
					return;
				}
				string stage = GameProgress.GetCurrentStageName(campaignRule.Name);
				if(string.IsNullOrEmpty(stage)) {
					// With no saved progress the first level is used; an empty LevelNames gives
					// null, which UpdateLayout logs and stops on.
					stage = campaignRule.LevelNames.Count > 0 ? campaignRule.LevelNames[0] : null;
				}
				UpdateLayout(stage);
			}
		}

		/// <summary>
		/// Resolves stage, then LevelRule, then chapter, then campaign, logging and stopping at the
		/// first link that is missing.
		/// </summary>
		public void UpdateLayout(string stageName) {
			if(string.IsNullOrEmpty(stageName)) {
				Log.ErrorNullRef("Campaign", "LevelName when opening campaign", this);
				return;
			}
			LevelRule level = Levels.Get(stageName);
			if(level == null) {
				Log.ErrorNullRef("Campaign", "LevelRule to " + stageName, this);
				return;
			}
			CampaignChapterRule chapter = Levels.GetCampaignChapter(level);
			if(chapter == null) {
				Log.ErrorNullRef("Campaign", "Chapter to " + stageName, this);
				return;
			}
			CampaignRule campaignRule = Levels.GetCampaign(level);
			if(campaignRule == null) {
				Log.ErrorNullRef("Campaign", "Campaign to " + stageName + " in " + chapter.Name + " (Chapter references campaign name: " + chapter.CampaignName + ")", this);
				return;
			}
			UpdateLayout(campaignRule, chapter);
		}

		private void UpdateLayout(CampaignRule campaignRule, CampaignChapterRule chapter) {
			Log.ErrorIf("Campaign", campaignRule == null, ErrorCode.Arg_Null, "Initialised campaign panel with null campaign rule");
			if(campaignRule == null) {
				Log.ErrorNullRef("Campaign", "CampaignRule", this);
				return;
			}
			// The controller must take the new chapter first, because UpdateTitle, UpdateButtons
			// and UpdateBar all read it back from CampaignController.
			CampaignController.Instance.UpdateLayout(campaignRule, chapter);
			this.UpdateUI(campaignRule);
		}

		private void UpdateUI(CampaignRule campaignRule) {
			this.UpdateTitle();
			this.UpdateButtons();
			this.UpdateBar(campaignRule);
		}
		
		private void UpdateTitle() {
			title.Key = CampaignController.Instance.CampaignChapter.NameLocalizationKey;
		}

		/// <summary>
		/// Rebuilds one counter per chapter and moves the selection marker under the counter at
		/// Index - 1. Chapter indices are 1-based, so Index 3 selects chapterCounters[2]; an Index
		/// outside 1..Count makes the list indexer throw.
		/// </summary>
		private void UpdateBar(CampaignRule campaignRule) {
			PoolService.PutAndClear(chapterCounterPrefab, chapterCounters);
			int chapters = campaignRule.Chapters.Count;
			for(int i = 0; i < chapters; ++i) {
				var chapterCounter = PoolService.Get(chapterCounterPrefab, chapterCounterContent);
				this.chapterCounters.Add(chapterCounter);
			}

			var chapter = CampaignController.Instance.CampaignChapter;
			var currentIndex = chapter.Index - 1;
			chapterCounterSelection.SetParent(this.chapterCounters[currentIndex].transform, false);
			// SetParent with false keeps the old local offset, so the marker is reset onto the new
			// counter's origin.
			chapterCounterSelection.localPosition = Vector3.zero;
		}
		
		private void UpdateButtons() {
			// Each arrow is pressable only when a neighbouring chapter exists.
			this.leftButton.Interactable = Levels.GetPrevious(CampaignController.Instance.CampaignChapter) != null;
			this.rightButton.Interactable = Levels.GetNext(CampaignController.Instance.CampaignChapter) != null;
		}

		private void OnPreviousChapter() {
			Sound.Instance.PlayClick();
			var previous = Levels.GetPrevious(CampaignController.Instance.CampaignChapter);
			if(previous == null) {
				return;
			}
			
			UpdateLayout(CampaignController.Instance.CampaignRule, previous);
		}
		
		/// <summary>
		/// Moving forward checks the required building level first and then chapter availability;
		/// either failure shows a banner and leaves the current chapter in place.
		/// </summary>
		private void OnNextChapter() {
			Sound.Instance.PlayClick();
			
			var next = Levels.GetNext(CampaignController.Instance.CampaignChapter);
			if(next != null) {
				string BuildingName = next.RequiresBuilding;
				int BuildingLevel = next.RequiresBuildingLevel;
				
				var hqUpgrade = Upgrades.Instance.Upgrade(BuildingName);
				// The building check is skipped when no upgrade with that name is found. For
				// example, a requirement of level 3 against a building at level 2 shows the banner
				// with the building's name and 3.
				if(hqUpgrade != null && hqUpgrade.Level < BuildingLevel) {
					SceneService.LoadBannerPopup(this, "CHAPTER_REQUIRE_BUILDING_X_AT_LEVEL_Y", null, null, Localization.Get(hqUpgrade.NameLocalizationKey), BuildingLevel);
					return;
				}

				if(!Levels.IsCampaignChapterAvailable(next)) {
					SceneService.LoadBannerPopup(this, "CHAPTER_REQUIRE_CHAPTER_COMPLETION", null, null);
					return;
				}
			}

			UpdateLayout(CampaignController.Instance.CampaignRule, next);
		}

	}

}
