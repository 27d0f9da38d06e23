/*
 * Runs the village arrival flow and the village tutorials. Start waits for loading and for the
 * entity panel, then subscribes to entity clicks, FSM state changes and upgrade events. When both
 * village FSM states are current and nothing is stacked above them, one OnVillageViewed coroutine
 * runs at a time. It shows account selection, raises VillageViewed, then shows achievement and
 * daily-currency popups one after another, and finally either plays a tutorial or offers one
 * village shop deal behind a blocker. The static methods turn tutorial actions into UI guidance
 * and finish tutorial steps, but only while this controller exists and the village state holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor;
using Brimedor.StateMachine;
using Brimedor.Village;
using Brimedor.Village.UI;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using TutorialRule = TrollsModel.TutorialRules.TutorialRule;
using TutorialActionRule = TrollsModel.TutorialRules.TutorialActionRule;

namespace Brimedor {

	public class VillageController : ServiceSingleton<VillageController> {

		/// <summary>
		/// Raised once per arrival sequence, after any account selection and before the reward
		/// popups.
		/// </summary>
		public UnityEvent VillageViewed = new UnityEvent();

		[SerializeField]
		private FSMState mainVillage;

		[SerializeField]
		private FSMState village;

		[SerializeField]
		private FSMState talkingHead;

		/// <summary>
		/// Kept active while an offer is looked up and shown; the sequence cannot end until
		/// DisableBlocker turns it off.
		/// </summary>
		[SerializeField]
		private GameObject blocker;

		/// <summary>
		/// True from the start of OnVillageViewed until it ends by either path; this stops
		/// overlapping sequences.
		/// </summary>
		private bool viewing;

		public override IEnumerator Start() {

			yield return StartCoroutine(base.Start());

			// AddEntityClicked needs the panel instance, so both waits must finish before
			// subscribing.
			while (Loading.IsLoading) {
				yield return null;
			}

			while (!VillageEntityPanel.HasInstance()) {
				yield return null;
			}

			VillageEntityPanel.Instance.AddEntityClicked(OnEntityClicked);
			FSMService.AddStateChangedListener(OnStateChanged, mainVillage.FSM);

			Upgrades.UpgradeCollected += UpgradesOnUpgradeCollected;
			Upgrades.UpgradeCompleted += UpgradesOnUpgradeCompleted;
		}

		void OnEntityClicked(VillageEntity entity) {
			// A campaign takes precedence over the league. A coming-soon campaign and any entity
			// that is neither campaign nor league do nothing here.
			if (entity.IsCampaignAvailable && !entity.ComingSoon) {
				SceneService.LoadCampaign(this, entity.CampaignRule);
			}
			else if (entity.IsLeague) {
				SceneService.LoadLeague(this);
			}
		}

		/// <summary>
		/// Completes the HurryUpgrade tutorial step, but only for the town hall; the collected
		/// handler below does the same for CollectUpgrade.
		/// </summary>
		void UpgradesOnUpgradeCompleted(Upgrade upgrade) {
			UpgradeRule upgradeRule = Upgrades.UpgradeRule(upgrade);
			if (upgradeRule != null && upgradeRule.UpgradeId == UpgradeId.TownHall &&
			    Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.HurryUpgrade)) {
				FinishCurrentTutorial();
			}
		}

		void UpgradesOnUpgradeCollected(Upgrade upgrade) {
			UpgradeRule upgradeRule = Upgrades.UpgradeRule(upgrade);
			if (upgradeRule != null && upgradeRule.UpgradeId == UpgradeId.TownHall &&
			    Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.CollectUpgrade)) {
				FinishCurrentTutorial();
			}
		}

		void OnStateChanged(FSMDesc fsm, StateDesc state) {
			// State changes from any other FSM are ignored.
			if (fsm != mainVillage.FSM && fsm != village.FSM) {
				return;
			}
			// Runs only when both village states are current and no state is stacked above them,
			// so overlays opened on top do not start the sequence again; nor does a running
			// sequence's own popup closing, which returns to these states.
			if (!viewing && mainVillage.IsCurrentState && village.IsCurrentState && FSMStack.Count == 0) {
				StartCoroutine(OnVillageViewed());
			}
		}

		private IEnumerator OnVillageViewed() {
			// Set before the frame wait, so a further state change in that frame cannot start a
			// second sequence.
			viewing = true;

			// do one frame wait -- important for the good order of execution process
			yield return null;

			if (LoginServer.Instance.MultipleAccountsDetected) {
				yield return SceneService.LoadAccountSelection(this, LoginServer.Instance.MultipleAccounts, null, null);
				// Each popup is loaded and then polled until it closes or its panel no longer
				// exists, so popups never overlap.
				while (AccountSelectionPanel.HasInstance() && AccountSelectionPanel.Instance.IsOpen) {
					yield return null;
				}
			}

			FireVillageViewedEvent();

			PushService.Instance.StartReceivingPushMessages();

			Achievements.UpdateProgress();
			// Snapshot taken after the progress update; one collect popup is shown per collectable
			// achievement, in list order.
			List<Achievements.Achievement> collectableAchievement = Achievements.CurrentAchievements.FindAll(achievement => achievement.Collectable);
			for (int i = 0; i < collectableAchievement.Count; ++i) {
				Achievements.Achievement achievement = collectableAchievement[i];
				yield return SceneService.LoadAchievementCollect(this, achievement, null, null);
				while (AchievementCollectPanel.HasInstance() && AchievementCollectPanel.Instance.IsOpen) {
					yield return null;
				}
			}
			if (DailyGems.Collectable) {
				yield return SceneService.LoadDailyCurrency(this, null, null);
				while (DailyCurrencyPanel.HasInstance() && DailyCurrencyPanel.Instance.IsOpen) {
					yield return null;
				}
			}

			// When a tutorial is current, the location is marked viewed and the offer step is
			// skipped; viewing is cleared before the early exit so later arrivals can run again.
			if (PlayTutorial()) {
				GameProgress.Instance.AddLocationViewed(LocationType.Village, null);
				viewing = false;
				yield break;
			}

			blocker.SetActive(true);
			// OpenOffer receives the result and must end in DisableBlocker, either directly or
			// through the callback passed to LoadVillageShop, or the loop below keeps waiting.
			Offers.Instance.FindOneVillageOffer(OpenOffer);

			while (blocker.activeSelf) {
				yield return null;
			}
			viewing = false;
		}

		private void OpenOffer(Offer offer) {
			if (offer == null) {
				DisableBlocker();
				return;
			}
			// The state is checked again because the player may have left the village or stacked a
			// popup while the sequence ran.
			if (IsVillageState()) {
				SceneService.LoadVillageShop(this, offer, null, DisableBlocker);
			}
			else {
				UnityEngine.Debug.Log("Cant load village shop as we are not in the village state");
				DisableBlocker();
			}
		}

		void DisableBlocker() {
			blocker.SetActive(false);
		}

		private static bool PlayTutorial() {
			// Returns true whenever a village tutorial is current afterwards, including one that
			// was already running.
			Tutorials.Instance.PlayTutorial(LocationType.Village);
			return Tutorials.CurrentTutorial != null;
		}

		public static void DoAction(TutorialRule tutorial, TutorialActionRule action) {
			// Most selection cases highlight an entity with the tutorial text, and arrow cases
			// point at a gizmo or overlay button. Select, OpenAccountName and
			// SelectAnyCompletedUpgrade finish at once; the empty cases are finished elsewhere,
			// such as by the gizmo button handlers.
			switch (action.Id) {
				case ActionId.DEPLOY_WIZARD:
				case ActionId.UPGRADE_TOWNHALL_BUTTON:
				case ActionId.CollectUpgrade:
					VillageEntityPanel.Instance.SelectUpgrade(action.Entity, action.Force);
					VillageEntityPanel.Instance.ShowSelectedEntity(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.HurryUpgrade:
					VillageGizmoManager.Instance.ShowArrowAtSpeedupButton(action, tutorial.TextLocalizationKey);
					break;

				case ActionId.SelectCampaign:
					VillageEntityPanel.Instance.SelectCampaign(action.Entity, action.Force);
					VillageEntityPanel.Instance.ShowSelectedEntity(action, tutorial.TextLocalizationKey);
					break;

				case ActionId.SelectBuilding:
					// Bound before SelectUpgrade so that a scroll started by the selection is
					// caught. The entity argument is ignored, so any reported scroll completes the
					// step.
					VillageCameraPanel.Instance.EntityScrolledTo = entity => {
						FinishSelectTutorial(tutorial, action.Id);
					};
					VillageEntityPanel.Instance.SelectUpgrade(action.Entity, action.Force);
					break;
				case ActionId.StartUpgrade:
					VillageGizmoManager.Instance.ShowArrowAtUpgradeButton(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.OpenSpells:
					VillageGizmoManager.Instance.ShowArrowAtWizardTowerButton(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.OpenUnits:
					VillageGizmoManager.Instance.ShowArrowAtBarracksButton(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.REMOVED_9:
					break;
				case ActionId.OpenAchievements:
					VillageOverlay.Instance.ShowArrowAtAchievementButton(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.Select:
					VillageEntityPanel.Instance.SelectVillageEntity(action.Entity, action.Force);
					VillageEntityPanel.Instance.ShowSelectedEntity(action, tutorial.TextLocalizationKey);
					FinishCurrentTutorial();
					break;
				case ActionId.WEAPON_SMITHY_INFO:
				case ActionId.FLOPPERY_POST_INFO:
					break;
				case ActionId.SELECT_WEAPON_SMITHY:
					VillageOverlay.Instance.ShowArrowAtAchievementButton(action, tutorial.TextLocalizationKey);
					break;
				case ActionId.OpenAccountName:
					SceneService.LoadAccountName(Tutorials.Instance, null, null);
					FinishCurrentTutorial();
					break;
				case ActionId.SelectAnyCompletedUpgrade:
					// Picks the first completed town hall; if there is none, null is passed on to
					// SelectUpgrade.
					Upgrade townhall = Upgrades.Instance.CompletedUpgrades.FirstOrDefault(up => up != null && up.Id == UpgradeId.TownHall);
					VillageEntityPanel.Instance.SelectUpgrade(townhall, action.Force);
					FinishCurrentTutorial();
					break;
				case ActionId.OpenShop:
				case ActionId.BUY_ITEM:
				case ActionId.OpenInfo:
				case ActionId.SELECT_WEAPONS_FROM_SHOP:
				case ActionId.OPEN_BUY_INFO:
				case ActionId.OPEN_COLLECT_PANEL:
				case ActionId.Collect:
					break;
			}
		}

		private static void FinishSelectTutorial(TutorialRule tutorial, ActionId id) {
			// Cleared first so the callback acts once, and the tutorial is finished only if the
			// same action is still current.
			VillageCameraPanel.Instance.EntityScrolledTo = null;
			if (Tutorials.IsCurrentActionId(id)) {
				FinishTutorial(tutorial);
			}
		}

		public static void FinishOpenAchievementTutorial() {
			if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.OpenAchievements)) {
				FinishCurrentTutorial();
			}
		}

		public static void FinishCurrentTutorial() {
			if (Tutorials.CurrentTutorial != null) {
				FinishTutorial(Tutorials.CurrentTutorial);
			}
		}

		private static void FinishTutorial(TutorialRule tutorial) {
			// Outside the village state, for example with a popup stacked, the call is ignored and
			// the tutorial stays current.
			if (!HasInstance() || !Instance.IsVillageState()) {
				return;
			}
			Tutorials.Instance.FinishTutorial(tutorial);
		}

		private bool IsVillageState() {
			// Same condition that OnStateChanged uses to start the arrival sequence.
			return mainVillage.IsCurrentState && village.IsCurrentState && FSMStack.Count == 0;
		}

		private void FireVillageViewedEvent() {
			if (VillageViewed != null) {
				VillageViewed.Invoke();
			}
		}

	}

}
