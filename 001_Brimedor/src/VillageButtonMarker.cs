/*
 * Shows and hides two badge objects: the achievement badge while any achievement is collectable,
 * and the upgrade badge while any upgrade is completed. Static game events drive both; they are
 * hooked in OnEnable and unhooked in OnDisable. The state machine listener is added in Start once
 * rules and progress are ready and removed in OnDestroy. Entering either badge's scene state hides
 * that badge.
 */
using System.Collections;
using JetBrains.Annotations;
using Brimedor;
using Brimedor.StateMachine;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VillageButtonMarker : BehaviourExt
{
	[SerializeField]
	private GameObject achievementMarker;

	[SerializeField]
	private SceneState achievementScene;

	[SerializeField]
	private GameObject upgradeMarker;

	[SerializeField]
	private SceneState currentUpgradesScene;

	[UsedImplicitly]
	public IEnumerator Start()
	{
		yield return new WaitForRulesAndProgress();

		FSMService.AddStateChangedListener(OnStateChanged);
		CurrencyChanged(0, 0);
	}

	[UsedImplicitly]
	public void OnEnable()
	{
		// Each handler is removed before it is added, so repeated enables never register it twice.
		Currencies.CurrencyChanged -= CurrencyChanged;
		Currencies.CurrencyChanged += CurrencyChanged;

		Upgrades.UpgradeCompleted -= UpgradesChanged;
		Upgrades.UpgradeCompleted += UpgradesChanged;

		Upgrades.UpgradeCollected -= UpgradesChanged;
		Upgrades.UpgradeCollected += UpgradesChanged;

		Achievements.Updated -= AchievementsChanged;
		Achievements.Updated += AchievementsChanged;

		Achievements.Collected -= AchievementCollected;
		Achievements.Collected += AchievementCollected;

		// Before progress has loaded these refreshes are skipped; Start refreshes the achievement
		// badge after WaitForRulesAndProgress.
		if(!GameProgress.IsLoaded)
			return;

		CurrencyChanged(0, 0);
		// Upgrade events are not received while disabled, so the badge is brought up to date here.
		UpgradesChanged(null);
	}

	private void AchievementCollected(AchievementLevelRule obj)
	{
		UpdateMarker(achievementMarker, Achievements.AnyAchievementsCollectable);
	}

	private void AchievementsChanged()
	{
		UpdateMarker(achievementMarker, Achievements.AnyAchievementsCollectable);
	}

	private void UpgradesChanged(Upgrade obj)
	{
		UpdateMarker(upgradeMarker, Upgrades.Instance.AnyCompleted);
	}

	[UsedImplicitly]
	public void OnDisable()
	{
		// The static handlers are removed here and added again in OnEnable.
		Currencies.CurrencyChanged -= CurrencyChanged;
		Upgrades.UpgradeCompleted -= UpgradesChanged;
		Upgrades.UpgradeCollected -= UpgradesChanged;
		Achievements.Updated -= AchievementsChanged;
		Achievements.Collected -= AchievementCollected;
	}

	[UsedImplicitly]
	public void OnDestroy()
	{
		FSMService.StateChanged -= OnStateChanged;
	}

	private void OnStateChanged(FSMDesc fsm, StateDesc state)
	{
		// Both checks run, so one state change can hide both badges.
		if(achievementScene.State.Is(fsm, state))
			UpdateMarker(achievementMarker, false);

		if(currentUpgradesScene.State.Is(fsm, state))
			UpdateMarker(upgradeMarker, false);
	}

	/// <summary>
	/// Currency and amount are ignored; any change rechecks whether an achievement has become
	/// collectable.
	/// </summary>
	private void CurrencyChanged(Currency currency, int amount)
	{
		UpdateMarker(achievementMarker, Achievements.AnyAchievementsCollectable);
	}

	private void UpdateMarker(GameObject marker, bool toggle)
	{
		marker.SetActive(toggle);
	}
}
