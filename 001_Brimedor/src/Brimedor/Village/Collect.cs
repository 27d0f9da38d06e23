/*
 * State for a finished upgrade that is waiting to be collected. Setting Upgrade puts its name key
 * in the title. Initialize wires the button, fills the source preview from the village entity
 * rule, and fills the target preview from the upgrade. Clicking starts the collect scene load and
 * then collects the upgrade through Upgrades.
 */
using System;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village
{
    [Serializable]
    public class Collect : CurrentUpgradeState
    {
        [SerializeField] private LocalizedText title;
        [SerializeField] private ButtonContent button;
        [SerializeField] private VillageEntityRule villageEntityRule;
        [NonSerialized] private Upgrade upgrade;

        public VillageEntityRule VillageEntityRule
        {
            get { return villageEntityRule; }
            set { villageEntityRule = value; }
        }

        public Upgrade Upgrade
        {
            get { return upgrade; }
            set
            {
                upgrade = value;
                // A null upgrade leaves the previous title key in place.
                if (value != null)
                {
                    title.Key = upgrade.NameLocalizationKey;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            button.SetListener(OnClick);
            UpdateSource(VillageEntityRule);
            UpdateTarget(Upgrade);
        }

        private void OnClick()
        {
            const bool entityUpgrade = false;
            SceneService.LoadCollect(Singleton<AvailableUpgradePanel>.Instance, Upgrade, entityUpgrade);
            Singleton<Upgrades>.Instance.CollectUpgrade(Upgrade);
        }
    }
}
