/*
 * Dialog for an upgrade of the static Context type. Open shows the first completed upgrade of that
 * type, otherwise the first in-progress one. Initialize builds the upgrade's preview and a source
 * preview, and shows a collect button when the upgrade is done or a priced speed-up button
 * otherwise. Both buttons end in OnCollected, which finishes the tutorial guide, leaves the state
 * and opens the collect screen.
 */
namespace Brimedor.Village
{
	using System.Linq;
	using JetBrains.Annotations;
	using TrollsModel;
	using TrollsModel.Rules;
	using Brimedor.StateMachine;
	using Brimedor.Preview;
	using Polyglot;
	using Shop;
	using UnityEngine;
	
	public class WorkerBusyPanel : StateDialogSingleton<WorkerBusyPanel>
	{
		[SerializeField]
		private LocalizedText upgradeTitle;

		[State("Brimedor", null)]
		[SerializeField]
		private ProgressSlider progressSlider;

		[SerializeField]
		private UpgradePreview preview;

		[SerializeField]
		private CurrencyButtonContent speedupButton;
		[SerializeField]
		private ButtonContent collectButton;

		[SerializeField]
		private UpgradePreview sourcePreview;

		public Upgrade Upgrade { get; set; }

		public static UpgradeType Context { get; set; }

		protected override void Initialize()
		{
			base.Initialize();
			speedupButton.SetListener(OnSpeedUpClick);
			collectButton.SetListener(OnCollectUpgrade);
		}

		protected override void Open()
		{
			base.Open();

			// Completed upgrades take priority, and each foreach returns after its first match. If
			// neither query matches, nothing is initialized and Upgrade keeps its earlier value.
			var completedUpgrades = Upgrades.Instance.CompletedUpgrades.Where(upgrade => upgrade.Type == Context);
			foreach (var completedUpgrade in completedUpgrades)
			{
				Initialize(completedUpgrade);
				return;
			}

			var inProgressUpgrades = Upgrades.Instance.InProgressUpgrades.Where(upgrade => upgrade.Type == Context);
			foreach (var upgrade in inProgressUpgrades)
			{
				Initialize(upgrade);
				return;
			}
		}

		private void Initialize(Upgrade upgrade)
		{
			Upgrade = upgrade;

			UpgradeRule rule = upgrade.Rule;
			preview.Put();
			preview.UpgradeRule = rule;
			preview.Create(upgrade.Level, PlayerEntityService.PrefabLevel(rule, upgrade.Level), 0f);

			sourcePreview.Put();
			// The source preview depends on the type: buildings show a worker, units the Barracks,
			// spells and ultimates the WizardTower; other types leave it emptied by Put.
			switch (upgrade.Type)
			{
				case UpgradeType.Building:
					sourcePreview.IsWorker = true;
					sourcePreview.Create(0, 0, 0f);
					break;
				case UpgradeType.Unit:
					Upgrade barracks = Upgrades.Instance.Upgrade("Barracks");
					sourcePreview.UpgradeRule = barracks.Rule;
					sourcePreview.Create(0, PlayerEntityService.PrefabLevel(barracks.Rule, barracks.Level), 0f);
					break;
				case UpgradeType.Spell:
				case UpgradeType.Ultimate:
					Upgrade wizardTower = Upgrades.Instance.Upgrade("WizardTower");
					sourcePreview.UpgradeRule = wizardTower.Rule;
					sourcePreview.Create(0, PlayerEntityService.PrefabLevel(wizardTower.Rule, wizardTower.Level), 0f);
					break;
			}

			upgradeTitle.Key = upgrade.NameLocalizationKey;
			progressSlider.UpdateUpgrade(Upgrade);

			// Exactly one of the two buttons is visible, chosen by upgrade.Completed.
			collectButton.SetActive(upgrade.Completed);
			speedupButton.SetActive(!upgrade.Completed);
			speedupButton.UpdateButton(upgrade);
		}

		/// <summary>
		/// Refreshes the progress slider every frame once an upgrade is set.
		/// </summary>
		[UsedImplicitly]
		public void LateUpdate()
		{
			if (Upgrade != null)
			{
				progressSlider.UpdateUpgrade(Upgrade);
			}
		}

		private void OnSpeedUpClick()
		{
			InProgress.SpeedUpIfWeCanAfford(Upgrade, OnCollected);
		}

		private void OnCollectUpgrade()
		{
			Upgrades.Instance.CollectUpgrade(Upgrade, OnCollected);
		}

		private void OnCollected()
		{
			Tutorials.FinishTutorialGuide(Location);
			FSMService.GoBackInStack();
			SceneService.LoadCollect(this, Upgrade);
		}
	}
}
