/*
 * Fills the panel shown before an upgrade is unlocked, always at level 1. It titles the panel with
 * the rule's unlock key and shows either the upgrade bar or the required-upgrade bar, depending on
 * whether the upgrade can start. It then lays out stats and skills for level 1. Starting the
 * upgrade disables the back, close and upgrade buttons, and Initialize turns them back on at its
 * end. Tutorial start-upgrade actions point an arrow at the upgrade button.
 */
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;

namespace Brimedor.Village.UI {
    public class UnlockPanel : EntityPanel<UnlockPanel> {
        [SerializeField] private Camera uiCamera;
        [State("Brimedor")] [SerializeField] private UpgradeBarContent upgradeBar;
        [SerializeField] private ShowRequiredBarContent requiredBar;
        [SerializeField] private StatsPanel stats;
        [SerializeField] private SkillsPanel skills;

        /// <summary>
        /// Buttons are disabled before the base start runs, so no further press reaches them while
        /// the upgrade begins.
        /// </summary>
        protected override void StartUpgradeInternal() {
            Interactable(false);
            base.StartUpgradeInternal();
        }

        private void Interactable(bool interactable) {
            BackButton.Interactable = interactable;
            CloseButton.Interactable = interactable;
            upgradeBar.Interactable = interactable;
        }

        public override void DoAction(TutorialRule tutorial, TutorialActionRule action) {
            if (action.Id != ActionId.StartUpgrade) {
                Log.ErrorNullRef("UnlockPanel", "Upgrade is not StartUpgrade but " + action.Id);
                return;    
            }

            // Actions aimed at another entity are ignored silently; only the entity this panel
            // shows gets the arrow.
            if (action.Entity != UpgradeRule.Name) {
                return;
            }
            upgradeBar.ShowArrowAtButton(uiCamera, action, tutorial.TextLocalizationKey);
        }

        protected override void Initialize(UpgradeEntity upgrade) {
            if (upgrade == null) {
                Log.ErrorNullRef("UpgradePanel", "Upgrade", this);
                return;
            }
            int level = 1;
            Initialize(upgrade.UpgradeRule, level, upgrade.UpgradeRule.UnlockTitleKey);
            
            UpgradeRule rule = upgrade.UpgradeRule;
            Upgrade upgradeData = Upgrades.Instance.Upgrade(upgrade.UpgradeRule);
            UpgradeLevelRule nextLevelRule = Upgrades.FindNextUpgradeLevelRule(rule.Name, upgrade.Level);
            bool canUpgrade = Upgrades.Instance.CanUpgrade(upgradeData);

            upgradeBar.SetActive(canUpgrade);
            upgradeBar.UpdateLayout(upgradeData, nextLevelRule, OnUpgrade);

            RequiredUpgrade requiredUpgrade = Upgrades.Instance.RequiredUpgrade(rule.Name, upgrade.Level);
            // The required bar appears only when the upgrade cannot start and a requirement
            // exists. If CanUpgrade is false and RequiredUpgrade is null, both bars are hidden and
            // the check below logs an error.
            requiredBar.SetActive(!canUpgrade && requiredUpgrade != null);
            requiredBar.UpdateLayout(requiredUpgrade, OnShow);
            if (upgradeBar.IsActive == requiredBar.IsActive) {
                // these should never be in the same state
                Log.Error("UnlockPanel", ErrorCode.EXPECTED_INVALID_STATE, "Upgrade bar has the same state as required bar. they are both " + upgradeBar.IsActive);
            }
            stats.UpdateLayout(rule, level, false, true);
            stats.Show();
            skills.UpdateLayout(rule, level, false);
            skills.Show();

            Interactable(true);
        }
    }
}
