/*
 * Entity info panel that fills in the name, stats and skills for an upgrade. The level is clamped
 * to at least 1, so a level-0 upgrade shows level-1 values. The two boolean arguments pass false
 * to the panels' layout options.
 */
using UnityEngine;

namespace Brimedor.Village.UI
{
    public class InfoPanel : EntityPanel<InfoPanel>
    {
        [SerializeField]
        StatsPanel stats;

        [SerializeField]
        SkillsPanel skills;

        protected override void Initialize(UpgradeEntity upgrade)
        {
            TrollsModel.Rules.UpgradeRule upgradeRule = upgrade.UpgradeRule;
            int upgradeLevel = Mathf.Clamp(upgrade.Level, 1, int.MaxValue);

            Initialize(upgradeRule, upgradeLevel, upgradeRule.NameLocalizationKey);

            stats.UpdateLayout(upgradeRule, upgradeLevel, false, false);
            stats.Show();

            skills.UpdateLayout(upgradeRule, upgradeLevel, false);
            skills.Show();
        }
    }
}
