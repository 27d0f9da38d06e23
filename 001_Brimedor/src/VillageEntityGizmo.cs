/*
 * Drives the pop-up gizmo shown over a selected village entity, with its name, level, upgrade
 * progress, campaign stars and action buttons. Start subscribes to the upgrade start, complete and
 * collect events and binds each button, and OnDestroy drops those subscriptions. Open and Close
 * only flip the animator's "Open" flag, while UpdateButtons recomputes which buttons show, both on
 * Open and whenever an event concerns this entity's upgrade. Each button handler plays a click,
 * finishes a matching tutorial step if one is current, and then loads a scene through
 * SceneService. VillageEntity must be assigned before OnSpawn or Open.
 */
using System;
using JetBrains.Annotations;
using Brimedor;
using Brimedor.Village;
using Brimedor.Village.UI;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VillageEntityGizmo : BehaviourExt {

	[SerializeField]
	private RectTransform rect;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private LocalizedText entityName;

	[SerializeField]
	private Text entityLevel;

	[SerializeField, State]
	private ProgressSlider progress;

	[State]
	[SerializeField]
	private ProgressSlider stars;

	[SerializeField, State]
	private ButtonContent infoButton;

	[State]
	[SerializeField]
	private ButtonContent upgradeButton;

	[SerializeField, State]
	private ButtonContent wizardTowerButton;

	[State]
	[SerializeField]
	private ButtonContent barracksButton;

	[SerializeField, State]
	private CurrencyButtonContent speedupButton;

	[State]
	[SerializeField]
	private ButtonContent goldShopButton;

	[State]
	[SerializeField]
	private ButtonContent supplyShopButton;

	[SerializeField]
	private ButtonContent leagueButton;

	public ButtonContent UpgradeButton {
		get { return upgradeButton; }
	}

	public ButtonContent WizardTowerButton {
		get { return wizardTowerButton; }
	}

	public ButtonContent BarracksButton {
		get { return barracksButton; }
	}

	public ButtonContent SpeedupButton {
		get { return speedupButton; }
	}

	public ButtonContent GoldShopButton {
		get { return goldShopButton; }
	}

	public ButtonContent SupplyShopButton {
		get { return supplyShopButton; }
	}

	public ButtonContent LeagueButton {
		get { return leagueButton; }
		set { leagueButton = value; }
	}

	[NonSerialized] private VillageEntity villageEntity;
	public VillageEntity VillageEntity {
		get { return villageEntity; }
		set { villageEntity = value; }
	}

	/// <summary>
	/// Mirrored into the animator by Open and Close, and applied again in OnEnable so a re-enabled
	/// gizmo shows the same state.
	/// </summary>
	public bool IsOpen { get; set; }

	[UsedImplicitly]
	public void Start() {
		// Removing before adding keeps exactly one registration per handler even if Start runs
		// again.
		Upgrades.UpgradeStarted -= UpgradeStarted;
		Upgrades.UpgradeStarted += UpgradeStarted;

		Upgrades.UpgradeCompleted -= UpgradeCompleted;
		Upgrades.UpgradeCompleted += UpgradeCompleted;

		Upgrades.UpgradeCollected -= UpgradeCollected;
		Upgrades.UpgradeCollected += UpgradeCollected;

		infoButton.SetListener(OnInfo);
		upgradeButton.SetListener(OnUpgrade);
		speedupButton.SetListener(OnSpeedUpUpgrade);
		wizardTowerButton.SetListener(OnEntityUpgrade);
		barracksButton.SetListener(OnEntityUpgrade);
		goldShopButton.SetListener(OnGoldShop);
		supplyShopButton.SetListener(OnSupplyShop);
		leagueButton.SetListener(OnLeague);
	}

	[UsedImplicitly]
	public void OnDestroy() {
		Upgrades.UpgradeStarted -= UpgradeStarted;
		Upgrades.UpgradeCompleted -= UpgradeCompleted;
		Upgrades.UpgradeCollected -= UpgradeCollected;
	}

	public void OnSpawn() {
		// The gizmo takes both position and size from the entity's GizmoSize rect.
		rect.position = VillageEntity.GizmoSize.position;
		rect.sizeDelta = VillageEntity.GizmoSize.sizeDelta;
		if (VillageEntity != null) {
			progress.UpdateUpgrade(VillageEntity.Upgrade);
			stars.UpdateCampaign(villageEntity.CampaignRule);
		}
	}

	public void Open() {
		UpdateBuildingLevelText();
		UpdateButtons();
		IsOpen = true;
		animator.SetBool("Open", IsOpen);
	}

	private void UpdateButtons() {
		if (VillageEntity == null) {
			return;
		}
		Upgrade upgrade = VillageEntity.Upgrade;
		// Entities without an upgrade, such as campaigns, leave every button as it was.
		if (upgrade == null) {
			return;
		}

		bool started = upgrade.Started;
		speedupButton.SetActive(started);
		speedupButton.UpdateButton(upgrade);

		UpgradeType upgradeType = VillageEntity.UpgradeType;
		// Example: an unstarted level 0 building shows at most the upgrade button, while a started
		// level 2 unit building shows speedup and barracks but neither info nor upgrade. The spell
		// check tests a flag bit, but the unit check needs an exact match.
		bool built = upgrade.Level > 0;
		barracksButton.SetActive(built && upgradeType == UpgradeType.Unit);
		wizardTowerButton.SetActive(built && (upgradeType & UpgradeType.Spell) != 0);
		infoButton.SetActive(!started && built);

		// Also hidden when UpgradePanel's CanOpen rejects the entity.
		upgradeButton.SetActive(!started && EntityPanel<UpgradePanel>.CanOpen(VillageEntity));

		stars.UpdateCampaign(villageEntity.CampaignRule);
		progress.UpdateUpgrade(VillageEntity.Upgrade);

		// Shop buttons appear only for buildings that store gold or supply respectively.
		goldShopButton.SetActive(villageEntity.IsBuilding && Harvest.Instance.IsCurrencyStorage(upgrade, Currency.Gold));
		supplyShopButton.SetActive(villageEntity.IsBuilding && Harvest.Instance.IsCurrencyStorage(upgrade, Currency.Supply));
	}

	public void OnEnable() {
		// Re-applied because the animator's parameters may have reset while the object was
		// disabled.
		animator.SetBool("Open", IsOpen);
		if (VillageEntity != null) {
			progress.UpdateUpgrade(VillageEntity.Upgrade);
			stars.UpdateCampaign(villageEntity.CampaignRule);
		}
	}

	public void FixedUpdate() {
		// Refreshed every physics step so a running upgrade's progress bar keeps moving.
		if (VillageEntity != null && VillageEntity.IsBuilding) {
			progress.UpdateUpgrade(VillageEntity.Upgrade);
		}
	}

	public void Close() {
		IsOpen = false;
		animator.SetBool("Open", IsOpen);
	}

	private void UpgradeCompleted(Upgrade upgrade) {
		if (upgrade == null) {
			return;
		}
		if (VillageEntity == null) {
			return;
		}
		// Only events for this entity's upgrade, matched by UpgradeName, refresh the text and
		// buttons.
		if (VillageEntity.Upgrade != null && VillageEntity.Upgrade.UpgradeName == upgrade.UpgradeName) {
			UpdateBuildingLevelText();
			UpdateButtons();
		}
	}

	private void UpgradeStarted(Upgrade upgrade) {
		if (upgrade == null || VillageEntity == null || VillageEntity.Upgrade == null) {
			return;
		}
		if (VillageEntity.Upgrade.UpgradeName != upgrade.UpgradeName) {
			return;
		}
		UpdateBuildingLevelText();
		UpdateButtons();
	}

	private void UpgradeCollected(Upgrade upgrade) {
		if (upgrade == null || VillageEntity == null || VillageEntity.Upgrade == null) {
			return;
		}
		if (VillageEntity.Upgrade.UpgradeName != upgrade.UpgradeName) {
			return;
		}
		UpdateBuildingLevelText();
		UpdateButtons();
	}

	private void UpdateBuildingLevelText() {
		if (VillageEntity == null) {
			return;
		}
		entityName.Key = VillageEntity.NameKey;
		entityLevel.text = Upgrades.Instance.FormatedLevelString(VillageEntity.Upgrade);
	}

	private void OnSpeedUpUpgrade() {
		CommonButtonFunctionality();
		if (VillageEntity == null) {
			Log.ErrorNullRef("VillageEntityGizmo", "VillageEntity", this);
			return;
		}
		Upgrade upgradeData = VillageEntity.Upgrade;
		if (upgradeData == null) {
			Log.ErrorNullRef("VillageEntityGizmo", "VillageEntity.UpgradeData", this);
			return;
		}
		if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.HurryUpgrade)) {
			Tutorials.FinishCurrentTutorial();
		}
		// The callback opens the collect scene for this same upgrade once the speed-up is handled.
		Brimedor.Village.InProgress.SpeedUpIfWeCanAfford(upgradeData, () => { SceneService.LoadCollect(this, upgradeData); });
	}

	private void OnInfo() {
		CommonButtonFunctionality();

		if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.OpenInfo)) {
			Tutorials.FinishCurrentTutorial();
		}
		// Shows the rule at the entity's current level.
		SceneService.LoadInfo(this, VillageEntity.UpgradeRule, VillageEntity.Upgrade.Level);
	}

	private void OnUpgrade() {
		CommonButtonFunctionality();

		if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.StartUpgrade)) {
			Tutorials.FinishCurrentTutorial();
		}
		int level = VillageEntity.Upgrade.Level;
		// Level 0 opens the unlock scene and any higher level opens the upgrade scene; both get
		// the rule and the current level, for example 3 for a level 3 building.
		if (level == 0) {
			SceneService.LoadUnlock(this, VillageEntity.UpgradeRule, level);
		}
		else {
			SceneService.LoadUpgrade(this, VillageEntity.UpgradeRule, level);
		}
	}

	private void OnEntityUpgrade() {
		CommonButtonFunctionality();

		// Barracks and wizard tower share this handler, so either tutorial step is finished here.
		// The scene location is derived from the entity's UpgradeType.
		if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.OpenUnits)) {
			Tutorials.FinishCurrentTutorial();
		}
		else if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.OpenSpells)) {
			Tutorials.FinishCurrentTutorial();
		}
		SceneService.LoadEntityUpgrade(false, this, VillageOverlay.Instance.VillageCamera,
		                               PlayerEntityService.Location(VillageEntity.UpgradeType), VillageEntity.UpgradeType,
		                               true);
	}

	private static void CommonButtonFunctionality() {
		// Click sound shared by every button handler.
		Sound.Instance.PlayClick();
	}

	private void OnGoldShop() {
		CommonButtonFunctionality();
		if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, ActionId.OpenShop)) {
			Tutorials.FinishCurrentTutorial();
		}
		SceneService.LoadGoldShop(this, VillageOverlay.Instance.VillageCamera);
	}

	private void OnSupplyShop() {
		CommonButtonFunctionality();
		SceneService.LoadSupplyShop(this);
	}

	private void OnLeague() {
		CommonButtonFunctionality();
		SceneService.LoadLeague(this);
	}

}
