/*
 * State for a running upgrade. Setting Upgrade updates the title and progress slider, and
 * Initialize refreshes the speed-up button and the source and target previews. LateUpdate keeps
 * the slider moving each frame. Clicking tries to speed the upgrade up and passes a callback that
 * loads the collect scene. SpeedUpIfWeCanAfford is static and takes any upgrade and callback.
 */
using System;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village
{
    [Serializable]
    public class InProgress : CurrentUpgradeState
    {
        [SerializeField] private LocalizedText title;
        [SerializeField] private ProgressSlider progress;
        [SerializeField] private CurrencyButtonContent button;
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
                if (value != null)
                {
                    title.Key = value.NameLocalizationKey;
                    // The slider is shown only while the upgrade is started, so this also hides it
                    // once the upgrade stops.
                    progress.UpdateUpgrade(value);
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            button.UpdateButton(Upgrade);
            button.SetListener(OnClick);
            UpdateSource(VillageEntityRule);
            UpdateTarget(Upgrade);
        }

        public void LateUpdate()
        {
            if(Upgrade != null)
            {
            progress.UpdateUpgrade(Upgrade);
            }
        }

        private void OnClick()
        {
            SpeedUpIfWeCanAfford(Upgrade, () =>
            {
                const bool entityUpgrade = false;
                SceneService.LoadCollect(Singleton<AvailableUpgradePanel>.Instance, Upgrade, entityUpgrade);
            });
        }

        /// <summary>
        /// Returns whether a speed-up was requested. When it cannot be afforded, a popup shows the
        /// cost and success is never passed on. When it can be afforded, success goes to
        /// SpeedupUpgrade, which decides when it runs.
        /// </summary>
        public static bool SpeedUpIfWeCanAfford(Upgrade upgrade, Action success = null)
        {
            var canAfford = Singleton<Upgrades>.Instance.CanAffordToSpeedUp(upgrade);
            if (canAfford)
            {
                Singleton<Upgrades>.Instance.SpeedupUpgrade(upgrade, success);
                return true;
            }

            var cost = Singleton<Upgrades>.Instance.UpgradeSpeedupCost(upgrade);
            Singleton<PopupService>.Instance.ShowCantAffordPopup(cost);
            return false;
        }
    }
}
