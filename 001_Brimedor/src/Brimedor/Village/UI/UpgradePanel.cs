/*
 * Fills the panel for raising an existing entity to its next level. The title uses the rule's
 * upgrade key, and stats and skills are laid out for the next level with true where UnlockPanel
 * passes false. The upgrade bar or the required-upgrade bar appears depending on whether the
 * upgrade can start. Starting the upgrade disables the back, close and upgrade buttons, which
 * Initialize turns back on. Any of them that is missing is logged and skipped.
 */
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Analytics;

namespace Brimedor.Village.UI {
    public class UpgradePanel : EntityPanel<UpgradePanel> {
        [SerializeField] private Camera uiCamera;
        [State("Brimedor")] [SerializeField] private UpgradeBarContent upgradeBar;
        [SerializeField] private ShowRequiredBarContent requiredBar;
        [SerializeField] private StatsPanel stats;
        [SerializeField] private SkillsPanel skills;

        protected override void StartUpgradeInternal() {
            Interactable(false);
            base.StartUpgradeInternal();
        }

        private void Interactable(bool interactable) {
            // Unity's object-to-bool conversion is used, so a destroyed button counts as missing
            // as well as a null one.
            if (BackButton) {
                BackButton.Interactable = interactable;
            }
            else {
                Log.ErrorNullRef("Tutorial.UpgradePanel", "BackButton", this);
            }

            if (CloseButton) {
                CloseButton.Interactable = interactable;
            }
            else {
                Log.ErrorNullRef("Tutorial.UpgradePanel", "CloseButton", this);
            }

            if (upgradeBar != null) {
                upgradeBar.Interactable = interactable;
            }
            else {
                Log.ErrorNullRef("Tutorial.UpgradePanel", "upgradeBar", this);
            }
        }

        public override void DoAction(TutorialRule tutorial, TutorialActionRule action) {
            if (action.Id != ActionId.StartUpgrade) {
                Log.ErrorNullRef("Tutorial.UpgradePanel", "Upgrade is not StartUpgrade but " + action.Id);
                return;
            }

            // Unlike UnlockPanel, a tutorial action for another entity is logged as invalid data
            // before being ignored.
            if (action.Entity != UpgradeRule.Name) {
                Log.Error("Tutorial.UpgradePanel", ErrorCode.EXPECTED_INVALID_DATA, "Entity name (" + action.Entity + " != " + UpgradeRule.Name + ")");
                return;
            }
            upgradeBar.ShowArrowAtButton(uiCamera, action, tutorial.TextLocalizationKey);
        }

        protected override void Initialize(UpgradeEntity upgrade) {
            if (upgrade == null) {
                Log.ErrorNullRef("UpgradePanel", "Upgrade", this);
                return;
            }
            // The panel previews the next level: an entity at level 3 shows level 4 stats and
            // skills. The next-level rule and the requirement are still looked up with the current
            // level 3.
            int level = upgrade.Level + 1;
            Initialize(upgrade.UpgradeRule, level, upgrade.UpgradeRule.UpgradeTitleKey);
            
            UpgradeRule rule = upgrade.UpgradeRule;
            Upgrade upgradeData = Upgrades.Instance.Upgrade(upgrade.UpgradeRule);
            UpgradeLevelRule nextLevelRule = Upgrades.FindNextUpgradeLevelRule(rule.Name, upgrade.Level);
            bool canUpgrade = Upgrades.Instance.CanUpgrade(upgradeData);

            upgradeBar.SetActive(canUpgrade);
            upgradeBar.UpdateLayout(upgradeData, nextLevelRule, OnUpgrade);

            RequiredUpgrade requiredUpgrade = Upgrades.Instance.RequiredUpgrade(rule.Name, upgrade.Level);
            requiredBar.SetActive(!canUpgrade && requiredUpgrade != null);
            requiredBar.UpdateLayout(requiredUpgrade, OnShow);
            // When canUpgrade is true the required bar is hidden. When it is false and there is no
            // requirement, both bars end up inactive and this check logs an error.
            if (upgradeBar.IsActive == requiredBar.IsActive) {
                // these should never be in the same state
                Log.Error("UpgradePanel", ErrorCode.EXPECTED_INVALID_STATE, "Upgrade bar has the same state as required bar. they are both " + upgradeBar.IsActive);
            }
            stats.UpdateLayout(rule, level, true, true);
            stats.Show();
            skills.UpdateLayout(rule, level, true);
            skills.Show();
            
            Interactable(true);
        }
    }
}
