/*
 * Base for the upgrade panel states, and subclasses call Initialize before their own setup.
 * Initialize switches the listed inactive objects off and then the active objects on. UpdateSource
 * returns any pooled building held by the source preview, then shows either the village entity's
 * current upgrade level or a worker. UpdateTarget shows the rule of the given upgrade, or nothing
 * for null.
 */
using System;
using System.Collections.Generic;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village
{
    [Serializable]
    public class CurrentUpgradeState
    {
        [SerializeField] private List<GameObject> active;
        [SerializeField] private List<GameObject> inactive;
        [SerializeField] private SmallUpgradePreview source;
        [SerializeField] private SmallUpgradePreview target;

        public virtual void Initialize()
        {
            Toggle();
        }

        public void UpdateSource(VillageEntityRule villageEntityRule)
        {
            // The held building goes back to the pool before the preview may create a new one.
            source.Put();
            if (villageEntityRule != null)
            {
                var rule = Upgrades.UpgradeRule(villageEntityRule.UpgradeName);
                source.UpgradeRule = rule;
                var upgrade = Singleton<Upgrades>.Instance.Upgrade(villageEntityRule.UpgradeName);
                // An entity with no upgrade record counts as level 0.
                var level = upgrade != null ? upgrade.Level : 0;
                source.UpdateData(level, PlayerEntityService.PrefabLevel(rule, level));
            }
            else
            {
                source.IsWorker = true;
                source.UpdateData(0, 0, 0);
            }
        }

        public void UpdateTarget(Upgrade upgrade)
        {
            target.UpgradeRule = upgrade != null ? Upgrades.UpgradeRule(upgrade) : null;
        }

        public void Toggle()
        {
            for (var index = 0; index < inactive.Count; index++)
            {
                var obj = inactive[index];
                obj.SetActive(false);
            }
            // Active objects are set after inactive ones, so an object listed in both ends up
            // active.
            for (var index = 0; index < active.Count; index++)
            {
                var obj = active[index];
                obj.SetActive(true);
            }
        }
    }
}
