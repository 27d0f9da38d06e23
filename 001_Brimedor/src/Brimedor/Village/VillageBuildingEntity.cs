using JetBrains.Annotations;
using TrollsModel.Rules;
using UnityEngine.UI;

namespace Brimedor.Village {
	/// <summary>
	/// A building in the village. It shows its level, its storage pile and, over a mine, the
	/// resource bubble; a tap harvests what the mine holds.
	/// </summary>
	public class VillageBuildingEntity : VillageEntity {

		private ResourceIcon resourceIcon;

		public override void Create() {
			base.Create();
			// Added after the click handler of the base, so the tap selects first and harvests
			// second.
			Settings.Button.onClick.AddListener(HarvestEntity);
			Settings.Flipped = VillageEntityRule.Flipped;
			resourceIcon = Settings.GetComponentInChildren<ResourceIcon>(true);
			ClearGraphics();
			AddGraphics(Settings.GetComponentsInChildren<Graphic>(true));
			UpdateLevel();
			Upgrades.UpgradeCollected += OnUpgradeCollected;
		}

		public override void Destroy() {
			Upgrades.UpgradeCollected -= OnUpgradeCollected;
			base.Destroy();
		}

		private void OnUpgradeCollected(Upgrade upgrade) {
			if (upgrade != null && upgrade.UpgradeName == BuildingName) {
				UpdateLevel();
			}
		}

		private void UpdateLevel() {
			Upgrade upgrade = Upgrade;
			if (upgrade != null) {
				Settings.UpdateBuilding(PlayerEntityService.PrefabLevel(UpgradeRule, upgrade.Level));
			}
		}

		/// <summary>
		/// The pile and the bubble follow what the building holds, which grows with time.
		/// </summary>
		[UsedImplicitly]
		public void Update() {
			Upgrade upgrade = Upgrade;
			if (upgrade == null) {
				return;
			}
			Settings.UpdateResourceStorage(upgrade);
			if (resourceIcon != null) {
				resourceIcon.Count = upgrade.HarvestAmount.Value;
			}
		}

		/// <summary>
		/// Only a mine holding something is harvested; the server adds the currency and empties
		/// the mine.
		/// </summary>
		public override void HarvestEntity() {
			Upgrade upgrade = Upgrade;
			if (upgrade == null || !Harvest.Instance.IsCurrencyMine(upgrade)) {
				return;
			}
			CurrencyValue value = Harvest.Instance.HarvestUpgrade(upgrade);
			if (value.Value <= 0) {
				return;
			}
			VillageEntityPanel.Instance.Harvest(this, value);
			if (resourceIcon != null) {
				resourceIcon.Harvest();
			}
		}
	}
}
