/*
 * Picks, runs and finishes scripted tutorial steps, tracking one active rule in the static
 * CurrentTutorial. FindCurrentTutorial filters the tutorial rules by location, orders them by
 * SortOrder and returns the first whose timing limits and conditions pass. PlayTutorial then
 * stores that rule, starts its PreEvent, runs its Action and stamps rate-limit times.
 * FinishTutorial may wait PostDelay seconds, then HideTutorial clears the on-screen hints, clears
 * CurrentTutorial and starts the PostEvent, which can chain into another tutorial by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using Brimedor.Army;
using Brimedor.Campaign;
using Brimedor.StateMachine;
using Brimedor.Tutorial;
using Brimedor.Village;
using Brimedor.Village.UI;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using EntityUpgradePanel = Brimedor.Village.EntityUpgradePanel;
using ActionId = TrollsModel.TutorialRules.ActionId;

public class Tutorials : Singleton<Tutorials>
{
	/// <summary>
	/// Time of the last PlayTutorial call whose rule had a MinDelayTime. It is held only in memory,
	/// unlike the per-rule and per-group times saved in GameProgress, and it is checked against
	/// GlobalGuideDelay for rules in a delay group.
	/// </summary>
	private static DateTime LastGuideUTCTime = DateTime.MinValue;

	/// <summary>
	/// The tutorial being shown: it is set by PlayTutorial, cleared by HideTutorial, and read by
	/// the IsCurrent checks and by FinishCurrentTutorial.
	/// </summary>
	public static TutorialRule CurrentTutorial;
	private static Brimedor.Debug.TutorialStep currentStep;

	public static bool IsCurrentTutorial(LocationType location) {
		return CurrentTutorial != null && CurrentTutorial.Location == location;
	}

	/// <summary>
	/// False when no tutorial is active or the active one has no Action.
	/// </summary>
	public static bool IsCurrentActionId(ActionId action) {
		return CurrentTutorial != null && CurrentTutorial.Action != null && CurrentTutorial.Action.Id == action;
	}

	public static bool IsCurrentTutorialActionId(LocationType location, ActionId action) {
		return IsCurrentTutorial(location) && IsCurrentActionId(action);
	}

	/// <summary>
	/// With no tutorial active, FinishTutorial returns at once, so calling this is harmless.
	/// </summary>
	public static void FinishCurrentTutorial() {
		Instance.FinishTutorial(CurrentTutorial);
	}

	// use Tutorials.FinishCloseTutorial(LocationType.Upgrade); if the close button has the tutorial arrow
	public static void FinishCloseTutorial(LocationType location) {
		if (IsCurrentTutorialActionId(location, ActionId.Close)) {
			FinishCurrentTutorial();
			return;
		}
	}

	// use it if there is a guide and the results action depends on it.
	public static void FinishTutorialGuide(LocationType location) {
		// Ends the active tutorial only when it belongs to this location and involves a guide, as
		// judged by IsCurrentTutorialGuide.
		if (IsCurrentTutorialGuide(location)) {
			FinishCurrentTutorial();
		}
	}

	/// <summary>
	/// True when the active tutorial is at this location and either its Action is Guide or its
	/// PreEvent or PostEvent carries a Guide. A guide-free tutorial at the same location gives
	/// false.
	/// </summary>
	private static bool IsCurrentTutorialGuide(LocationType type) {
		if (IsCurrentTutorial(type)) {
			if (IsCurrentActionId(ActionId.Guide)) {
				return true;
			}

			if (CurrentTutorial != null) {
				if (CurrentTutorial.PreEvent != null && CurrentTutorial.PreEvent.Guide != null) {
					return true;
				}
				if (CurrentTutorial.PostEvent != null && CurrentTutorial.PostEvent.Guide != null) {
					return true;
				}
			}
		}
		return false;
	}

	public static TutorialRule FindCurrentTutorial(LocationType location)
	{
		// Debug
		if (DebugSettings.HasInstance() && DebugSettings.Instance.SkipTutorials) {
			return null;
		}

		// LocationType.None acts as a wildcard and keeps every rule.
		List<TutorialRule> tutorials = Rules.Tutorials.Values
			.Where(rule => location == LocationType.None || rule.Location == location).ToList();

		// Sorts by ascending SortOrder, so lower values are tried first. List.Sort is not stable,
		// so rules with equal SortOrder have no guaranteed order between them.
		tutorials.Sort(CompareTutorialRule);
		// Returns the first rule passing CheckTutorialConditions, or null when none does.
		return tutorials.FindFirstOrDefault(CheckTutorialConditions);
	}

	private static int CompareTutorialRule(TutorialRule x, TutorialRule y) {
		return x.SortOrder.CompareTo(y.SortOrder);
	}

	public void FinishTutorial(TutorialRule tutorial)
	{
		if (tutorial == null) {
			return;
		}

		// With PostDelay zero or less the tutorial hides at once. Otherwise HideTutorial is
		// deferred to a coroutine, and CurrentTutorial stays set during the wait.
		if (tutorial.PostDelay > 0) {
			StartCoroutine(DoFinishTutorial(tutorial));
		}
		else {
			HideTutorial(tutorial);
		}
	}

	private IEnumerator DoFinishTutorial(TutorialRule tutorial) {
		if (tutorial.PostDelay > 0) {
			yield return new WaitForSeconds(tutorial.PostDelay);
		}
		HideTutorial(tutorial);
	}

	private void HideTutorial(TutorialRule tutorial)
	{
		TutorialController.HideArrow();
		TutorialController.HideHandTap();
		TutorialController.HideHandDrag();
		TutorialController.HideFocus();
		TutorialController.EndForcing();
		// Tutorials whose action is Guide skip CloseGuide, so their guide stays open; every other
		// tutorial closes the guide.
		if (tutorial.Action == null || tutorial.Action.Id != ActionId.Guide) {
			CloseGuide();
		}

		LogFinishTutorialEvent(tutorial);
		// Cleared before the PostEvent starts because a PostEvent with no delay runs to its end
		// inside StartCoroutine. A tutorial it chains sets CurrentTutorial and must not be wiped
		// afterwards.
		CurrentTutorial = null;
		if (tutorial.PostEvent != null) {
			StartCoroutine(PlayEvent(tutorial.PostEvent));
		}
	}

	private static void LogFinishTutorialEvent(TutorialRule tutorial) {
		// Rules with an AnalyticsId of zero or less send no event.
		if (tutorial.AnalyticsId > 0) {
			AnalyticsService.LogEvent("FinishTutorial", "AnalyticsId", tutorial.AnalyticsId);
		}
	}

	/// <summary> MonoBehaviour OnOpen 에서 체크한다 </summary>
	public void PlayTutorial(LocationType location) {
		var tutorial = FindCurrentTutorial(location);
		if (tutorial != null) {
			if (DebugSettings.Instance.SkipTutorials) {
				return;
			}
			PlayTutorial(tutorial);
		}
	}

	/// <summary>
	/// Builds a guide from the rule's localization key at the given position. It passes
	/// FinishCurrentTutorial to SceneService.LoadGuide as the callback.
	/// </summary>
	public Coroutine LoadGuide(TutorialRule tutorial, LocationType location, GuidePosition position) {
		return SceneService.LoadGuide(this, location, new GuideRule(tutorial.GuideLocalizationKey, true, true)
		{
			Position = position
		}, FinishCurrentTutorial);
	}

	public Coroutine LoadPush(TutorialRule tutorial, PushType push) {
		return SceneService.LoadPush(this, push, tutorial);
	}

	/// <summary>
	/// The listed action ids run the same at any location and return. Any other id is handed to the
	/// panel or controller for the location, and a location without a case here does nothing.
	/// </summary>
	private void DoAction(TutorialRule tutorial, LocationType location) {
		// scene-independent actions
		switch (tutorial.Action.Id)
		{
		case ActionId.PlayStage:
			PlayStage(tutorial.Action.Entity);
			// PlayStage, SkipLevel, Guide and AskForPush log completion now but leave
			// CurrentTutorial set. The two push-upgrade actions below also finish the tutorial at
			// once.
			LogFinishTutorialEvent(tutorial);
			return;

		case ActionId.SkipLevel:
			LogFinishTutorialEvent(tutorial);
			return;

		case ActionId.Guide:
			LoadGuide(tutorial, location, GuidePosition.BottomLeft);
			LogFinishTutorialEvent(tutorial);
			return;

		case ActionId.AskForPush:
			LoadPush(tutorial, tutorial.Action.PushType);
			LogFinishTutorialEvent(tutorial);
			return;
		case ActionId.CollectLocalPushDataUpgrade:
			AvailableUpgradePanel.SelectAndCollect(this, LocalPushService.LocalPushDataUpgrade);
			LogFinishTutorialEvent(tutorial);
			FinishCurrentTutorial();
			return;
		case ActionId.SelectLocalPushDataUpgrade:
			AvailableUpgradePanel.Select(this, LocalPushService.LocalPushDataUpgrade);
			LogFinishTutorialEvent(tutorial);
			FinishCurrentTutorial();
			return;

		default:
			switch (location)
			{
			case LocationType.Village:
				VillageController.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.Upgrade:
				EntityUpgradePanel.Instance.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.Unlock:
				UnlockPanel.Instance.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.WorkerBusy:
				UpgradePanel.Instance.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.Army:
				ArmySelection.Instance.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.Achievements:
				AchievementPanel.Instance.DoAction(tutorial, tutorial.Action);
				break;

			case LocationType.Campaign:
				CampaignPanel.Instance.DoAction(tutorial, tutorial.Action);
				break;
			}
			break;
		}
	}

	/// <summary> Trigger시 PlayTutorial(Rule.Tutorial.Tag)로 호출된다 </summary>
	public void PlayTutorial(TutorialRule tutorialRule) {
		// Set before the PreEvent starts because an undelayed PreEvent runs to its end inside
		// StartCoroutine. If that PreEvent chains another tutorial, the chained one replaces
		// CurrentTutorial before the Action below runs.
		CurrentTutorial = tutorialRule;
		if (tutorialRule.PreEvent != null) {
			StartCoroutine(PlayEvent(tutorialRule.PreEvent));
		}

		if (tutorialRule.Action != null) {
			DoAction(tutorialRule, tutorialRule.Location);
		}

		// Stamps times for rate limiting: rules in a DelayGroup record under the group name and
		// the others under their own name, and both update LastGuideUTCTime. Rules with a
		// MinDelayTime of zero record nothing.
		if (tutorialRule.MinDelayTime > 0) {
			if (!string.IsNullOrEmpty(tutorialRule.DelayGroup)) {
				GameProgress.Instance.Data.Tutorial.LastGroupCompletedUtcTimes[tutorialRule.DelayGroup] = Clock.UtcNow;
			}
			else {
				GameProgress.Instance.Data.Tutorial.LastCompletedUtcTimes[tutorialRule.Name] = Clock.UtcNow;
			}
			LastGuideUTCTime = Clock.UtcNow;
		}
	}

	/// <summary>
	/// Waits Delay seconds if it is positive, opens the event's guide, then plays the named
	/// tutorial when it exists. An unknown name is ignored.
	/// </summary>
	private IEnumerator PlayEvent(TutorialEventRule tutorialEventRule) {
		if (tutorialEventRule.Delay > 0) {
			yield return new WaitForSeconds(tutorialEventRule.Delay);
		}
		if (tutorialEventRule.Guide != null) {
			OpenGuide(tutorialEventRule.Guide);
		}
		if (!string.IsNullOrEmpty(tutorialEventRule.Tutorial)){
			var tutorial = Rules.Tutorials.TryGetValue(tutorialEventRule.Tutorial);
			if (tutorial != null) {
				PlayTutorial(tutorial);
			}
		}
	}

	/// <summary> PostEvent 에서 호출된다 </summary>
	public Coroutine OpenGuide(GuideRule rule) {
		// Guides without a text key load nothing and return null. Guides opened here always load
		// at the Village location with no callback.
		if (!string.IsNullOrEmpty(rule.Textkey)) {
			return SceneService.LoadGuide(this, LocationType.Village, rule, null);
		}
		return null;
	}

	/// <summary> Action.Close 가 없는 TutorialRule 에서만 쓰이므로 그냥 Guide.Off()</summary>
	public void CloseGuide() {
		Guide.Off();
	}

	private void PlayStage(string stageName) {
		var levelRule = Levels.Get(stageName);
		// An unknown stage name logs a warning with the total level count and starts nothing.
		if (levelRule == null)
		{
			Log.WarnNullRef("Tutorial", "levelRule named " + stageName + " in " + Levels.AllLevels(null).Count + " levels", this);
			return;
		}
		var request = new SelectStageRequest
		{
			Name = levelRule.Name,
			Reward = "Default",
			PowerLevel = levelRule.PowerLevel,
			Tutorial = Levels.IsTutorial(levelRule),
		};

		// simulate the level in advance
		var level = Templates.Instance.GenerateLevel(levelRule, 0);
		// The level is generated locally and stored on Stage before the server request, so it is
		// ready when Stage.Instance.Play is passed to LoadGame.
		Stage.Instance.UpdateGeneratedLevel(level);

		// The game scene loads only from the response callback, and the response value itself is
		// not read.
		LoginServer.Execute("Stage/Select", request,
			response => SceneService.LoadGame(this, null,
				Stage.Instance.Play));
	}

	/// <summary>
	/// Any failing check returns false, in this order: session length, per-rule delay, group delay
	/// with global guide spacing, then conditions. For example, a MinSessionTime of 60 fails when
	/// the session started 45 seconds ago.
	/// </summary>
	private static bool CheckTutorialConditions(TutorialRule tutorialRule) {
		if (tutorialRule.MinSessionTime > 0) {
			var sessionTime = (Clock.UtcNow - Clock.UtcStart).TotalSeconds;
			if (sessionTime < tutorialRule.MinSessionTime) {
				return false;
			}
		}

		if (tutorialRule.MinDelayTime > 0) {
			// For example, a MinDelayTime of 300 with a recorded time 200 seconds ago gives a
			// delay of 200, which fails.
			var delay = (Clock.UtcNow - GameProgress.Instance.Data.Tutorial.LastCompletedUtcTimes.TryGetValue(tutorialRule.Name)).TotalSeconds;
			if (delay < tutorialRule.MinDelayTime) {
				return false;
			}
		}

		if (!string.IsNullOrEmpty(tutorialRule.DelayGroup)) {
			var groupDelay = (Clock.UtcNow - GameProgress.Instance.Data.Tutorial.LastGroupCompletedUtcTimes.TryGetValue(tutorialRule.DelayGroup)).TotalSeconds;
			// The group check uses MinDelayTime as its limit, so with a MinDelayTime of zero it
			// passes for any elapsed time.
			if (groupDelay < tutorialRule.MinDelayTime) {
				return false;
			}

			// Group rules must also wait GlobalGuideDelay seconds since the last rate-limited
			// tutorial played in this session.
			var sinceLastTime = (Clock.UtcNow - LastGuideUTCTime).TotalSeconds;
			if (sinceLastTime < Rules.Settings.Tutorial.GlobalGuideDelay) {
				return false;
			}
		}
		var conditions = tutorialRule.Conditions;
		// A rule with no condition list never plays. An empty list passes, because All is true for
		// an empty sequence.
		if (conditions == null) {
			return false;
		}

		return conditions.All(conditionRule => {
			return CheckCondition(conditionRule);
		});
	}

	/// <summary>
	/// Evaluates one condition by its type, and most types come in pairs where the Not variant
	/// negates the same check. A null condition or an unknown type logs and returns false.
	/// </summary>
	public static bool CheckCondition(TutorialConditionRule condition) {
		if (condition == null) {
			Log.WarnNullRef("Tutorial", "condition", null);
			return false;
		}

		switch (condition.Type) {
		case TutorialConditionType.HasPlayedStage:
			return Levels.IsCompleted(condition.Stage);

		case TutorialConditionType.NotHasPlayedStage:
			return !Levels.IsCompleted(condition.Stage);

		case TutorialConditionType.HasUpgrade:
			return Upgrades.Instance.UpgradeLevel(condition.Upgrade) >= condition.UpgradeLevel;

		// For example, a required level of 3 with the upgrade at 2 passes NotHasUpgrade and fails
		// HasUpgrade.
		case TutorialConditionType.NotHasUpgrade:
			return Upgrades.Instance.UpgradeLevel(condition.Upgrade) < condition.UpgradeLevel;

		case TutorialConditionType.IsUpgrading:
			return IsUpgradeStarted(condition.Upgrade);

		case TutorialConditionType.NotIsUpgrading:
			return !IsUpgradeStarted(condition.Upgrade);

		case TutorialConditionType.IsUpgradeCollectable:
			return Upgrades.Instance.IsCollectable(condition.Upgrade);

		case TutorialConditionType.NotIsUpgradeCollectable:
			return !Upgrades.Instance.IsCollectable(condition.Upgrade);

		case TutorialConditionType.HasPlayedMovie:
			return true;

		case TutorialConditionType.NotHasPlayedMovie:
			return false;

		case TutorialConditionType.AchievementCollectable:
			return Achievements.IsCollectable(condition.Achievement, condition.AchievementLevel);

		case TutorialConditionType.AchievementCollected:
			return Achievements.IsCollected(condition.Achievement, condition.AchievementLevel);

		case TutorialConditionType.IsMineFillMoreThan:
			return IsMineFillMoreThan(condition.Upgrade, condition.Currency, condition.Factor);

		case TutorialConditionType.IsStorageFillLessThan:
			return IsStorageFillLessThan(condition.Currency, condition.Factor);

		case TutorialConditionType.IsStorageFillMoreThan:
			return IsStorageFillMoreThan(condition.Currency, condition.Factor);

		case TutorialConditionType.AnyUpgradeAvailable:
			return Upgrades.Instance.AnyAvailableUpgrades;

		case TutorialConditionType.AnyUpgradeStarted:
			return Upgrades.Instance.AnyStartedUpgrades;

		case TutorialConditionType.AnyUpgradeCollectable:
			return Upgrades.CurrentUpgrades.Any(data => data.Completed);

		case TutorialConditionType.IsUpgradeSelected:
			return IsUpgradeSelected(condition.Upgrade);

		case TutorialConditionType.NotIsUpgradeSelected:
			return !IsUpgradeSelected(condition.Upgrade);

		case TutorialConditionType.IsCampaignSelected:
			return IsCampaignSelected(condition.Campaign);

		case TutorialConditionType.NotIsCampaignSelected:
			return !IsCampaignSelected(condition.Campaign);

		case TutorialConditionType.IsStageSelected:
			return IsStageSelected(condition.Stage);

		case TutorialConditionType.NotIsStageSelected:
			return !IsStageSelected(condition.Stage);

		case TutorialConditionType.HasCurrency:
			return Currencies.Has(condition.Currency, condition.Amount);

		case TutorialConditionType.NotHasCurrency:
			return !Currencies.Has(condition.Currency, condition.Amount);

		case TutorialConditionType.ViewedLocation:
			return GameProgress.Instance.IsLocationViewed(condition.Location, condition.Campaign);

		case TutorialConditionType.NotViewedLocation:
			return !GameProgress.Instance.IsLocationViewed(condition.Location, condition.Campaign);

		case TutorialConditionType.HasAccountName:
			return HasAccountName();

		case TutorialConditionType.NotHasAccountName:
			return !HasAccountName();

		case TutorialConditionType.HasPlayedLeague:
			return HasWonLeagueStage();

		case TutorialConditionType.NotHasPlayedLeague:
			return !HasWonLeagueStage();

		case TutorialConditionType.HasAvailableWorkers:
			return HasAvailableWorkers(condition.UpgradeType, condition.Amount);

		case TutorialConditionType.NotHasAvailableWorkers:
			return !HasAvailableWorkers(condition.UpgradeType, condition.Amount);

		case TutorialConditionType.IsPushEnabled:
			return LocalSettings.Instance.IsPushEnabled(condition.PushType);

		case TutorialConditionType.NotIsPushEnabled:
			return !LocalSettings.Instance.IsPushEnabled(condition.PushType);

		// Both push-ask comparisons are inclusive, so a count equal to Amount satisfies both
		// LessThan and MoreThan.
		case TutorialConditionType.HasAskedForPushCountLessThan:
			return GameProgress.PushAskCount(condition.PushType) <= condition.Amount;

		case TutorialConditionType.HasAskedForPushCountMoreThan:
			return GameProgress.PushAskCount(condition.PushType) >= condition.Amount;

		case TutorialConditionType.HasLocalPushData:
			return LocalPushService.HasLocalPushData;

		case TutorialConditionType.NotHasLocalPushData:
			return !LocalPushService.HasLocalPushData;

		case TutorialConditionType.HasLocalPushDataUpgrade:
			return HasLocalPushDataUpgrade(condition.PushType, condition.UpgradeType);

		case TutorialConditionType.NotHasLocalPushDataUpgrade:
			return !HasLocalPushDataUpgrade(condition.PushType, condition.UpgradeType);

		default:
			Log.Error("Tutorial", ErrorCode.UnknownType, condition.Type.ToString());
			return false;
		}
	}

	/// <summary>
	/// PushType.None accepts any stored push data type, and a null upgradeType accepts any upgrade.
	/// When an upgrade type is given, the stored upgrade rule must exist and match it.
	/// </summary>
	private static bool HasLocalPushDataUpgrade(PushType type, UpgradeType? upgradeType) {
		if (!LocalPushService.HasLocalPushData) {
			return false;
		}
		if (type != PushType.None) {
			var localPushDataType = LocalPushService.LocalPushDataType;
			if (localPushDataType != type) {
				return false;
			}
		}
		if (upgradeType.HasValue) {
			var rule = LocalPushService.LocalPushDataUpgrade;
			return rule != null && rule.Type == upgradeType.GetValueOrDefault() && upgradeType.HasValue;
		}
		return true;
	}

	/// <summary>
	/// The comparison is strictly greater: an Amount of 0 needs at least one free worker, and an
	/// Amount of 1 needs two.
	/// </summary>
	private static bool HasAvailableWorkers(UpgradeType upgradeType, int amount) {
		var available = Upgrades.Instance.AvailableWorkers(upgradeType);
		return available > amount;
	}

	/// <summary>
	/// A named upgrade checks only that upgrade. Without a name, the check passes if any current
	/// upgrade is full for the currency and factor.
	/// </summary>
	private static bool IsMineFillMoreThan(string upgradeName, Currency currency, float factor) {
		if (!string.IsNullOrEmpty(upgradeName)) {
			var upgrade = Upgrades.Instance.Upgrade(upgradeName);
			return Harvest.Instance.IsMineFull(upgrade, currency, factor);
		}
		if (currency != Currency.None) {
			return Upgrades.CurrentUpgrades.Any(up => Harvest.Instance.IsMineFull(up, currency, factor));
		}
		return Upgrades.CurrentUpgrades.Any(up => Harvest.Instance.IsMineFull(up, currency, factor));
	}

	/// <summary>
	/// The factor is clamped to 0..1 and the threshold is rounded. For example, a storage of 1000
	/// with a factor of 0.25 gives 250, so an amount of 250 or less passes; a factor of 1.5 acts as
	/// 1.
	/// </summary>
	private static bool IsStorageFillLessThan(Currency currency, float factor) {
		var storage = Harvest.Instance.Storage(currency);
		var currencyAmount = Currencies.Get(currency);
		return currencyAmount <= Mathf.RoundToInt(storage * Mathf.Clamp01(factor));
	}

	/// <summary>
	/// Uses the same threshold as IsStorageFillLessThan but with &gt;=, so an amount exactly at the
	/// threshold passes both.
	/// </summary>
	private static bool IsStorageFillMoreThan(Currency currency, float factor) {
		var storage = Harvest.Instance.Storage(currency);
		var currencyAmount = Currencies.Get(currency);
		return currencyAmount >= Mathf.RoundToInt(storage * Mathf.Clamp01(factor));
	}

	private static bool HasAccountName() {
		return LoginServer.HasPlayerName;
	}

	private static bool HasWonLeagueStage() {
		return GameProgress.HasWonLevelType(LevelType.League);
	}

	private static bool IsUpgradeStarted(string upgradeName) {
		var upgrade = Upgrades.Instance.Upgrade(upgradeName);
		return upgrade != null && upgrade.Started;
	}

	/// <summary>
	/// The stage must be a known level and must be listed in the currently selected campaign
	/// chapter.
	/// </summary>
	private static bool IsStageSelected(string stage) {
		var level = Rules.Levels.TryGetValue(stage);
		if (level != null) {
			var campaign = CampaignController.Instance.CampaignChapter;
			return campaign != null && campaign.LevelNames.Contains(stage);
		}
		return false;
	}

	/// <summary>
	/// True only when the selected village entity is a campaign with the given name.
	/// </summary>
	private static bool IsCampaignSelected(string campaignName) {
		var entitySelected = VillageEntityPanel.SelectedEntity;
		return entitySelected != null && entitySelected.IsCampaign && entitySelected.CampaignName == campaignName;
	}

	/// <summary>
	/// An empty name logs a warning and fails; an unknown upgrade fails without logging.
	/// </summary>
	private static bool IsUpgradeSelected(string upgradeName) {
		if (string.IsNullOrEmpty(upgradeName)) {
			Log.WarnNullRef("Upgrade", "Condition.Upgrade", null);
			return false;
		}

		var upgradeRule = Upgrades.UpgradeRule(upgradeName);

		if (upgradeRule == null) {
			return false;
		}
		// 특정 Upgrade를 타겟팅해야 할 때 VillageEntity.UpgradeRule 로는 부족하다. 같은 VillageEntity를 공유하는 Upgrade가 여럿 있을 수 있어서.
		if (upgradeRule.Type != UpgradeType.Building) {
			// Non-building upgrades are matched against the upgrade panel's selection by rule
			// reference.
			return EntityUpgradePanel.SelectedUpgrade == upgradeRule;
		}
		else {
			// Building upgrades are matched through the rule of the selected village entity.
			var entity = VillageEntityPanel.SelectedEntity;
			return entity != null && entity.UpgradeRule == upgradeRule;
		}
	}
}
