/*
 * State shown when a unit or building upgrade can be started. The button is enabled only if some
 * player entity of UpgradeType can be upgraded, the title key is "AVAILABLE", and the barracks
 * object or the wizard tower object is shown depending on whether the type is Unit. Clicking sends
 * the state machine to the off state and asks the upgrade panel to select a random upgradable
 * entity of that type.
 */
using System;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
    [Serializable]
    public class BuildingReady : CurrentUpgradeState
    {
        [SerializeField] private LocalizedText title;
        [SerializeField] private Button button;
        [SerializeField] private FSMState off;
        [SerializeField] private GameObject wizardTower;
        [SerializeField] private GameObject barracks;
        [NonSerialized] private UpgradeType upgradeType;

        public GameObject WizardTower
        {
            get { return wizardTower; }
            set { wizardTower = value; }
        }

        public GameObject Barracks
        {
            get { return barracks; }
            set { barracks = value; }
        }

        public UpgradeType UpgradeType
        {
            get { return upgradeType; }
            set { upgradeType = value; }
        }

        public override void Initialize()
        {
            base.Initialize();
            button.interactable = PlayerEntityService.RandomUpgradableEntityOfType(UpgradeType) != null;
            // Clearing listeners first keeps repeated Initialize calls from stacking OnClick
            // handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);

            title.Key = "AVAILABLE";
            Barracks.SetActive(UpgradeType == UpgradeType.Unit);
            // The tower takes the opposite of the barracks' own active flag, so exactly one of the
            // two is active.
            WizardTower.SetActive(!Barracks.activeSelf);
            UpdateTarget(null);
        }

        private void OnClick()
        {
            FSMService.Go(off);
            Singleton<AvailableUpgradePanel>.Instance.SelectRandomUpgradableEntityOfType(UpgradeType);
        }
    }
}
