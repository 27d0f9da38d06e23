/*
 * Keeps a label showing available building workers over total workers, such as "2/5". It refreshes
 * the label on enable, again at Start once rules and progress have loaded, and whenever an upgrade
 * starts, an upgrade is collected or the worker count changes.
 */
using JetBrains.Annotations;
using UnityEngine.UI;
using System.Collections;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village.UI {
    public class WorkerText : MonoBehaviour {
        [SerializeField] private Text text;

        [UsedImplicitly]
        public void OnEnable() {
            // Each handler is removed before it is added, so repeated enables never stack
            // duplicate subscriptions; OnDisable removes them again.
            Upgrades.UpgradeStarted -= UpgradeEvent;
            Upgrades.UpgradeStarted += UpgradeEvent;
            Upgrades.UpgradeCollected -= UpgradeEvent;
            Upgrades.UpgradeCollected += UpgradeEvent;
            Upgrades.WorkerCountChanged -= WorkerChanged;
            Upgrades.WorkerCountChanged += WorkerChanged;

            UpdateText();
        }

        private void WorkerChanged(int obj) {
            UpdateText();
        }

        [UsedImplicitly]
        public void OnDisable() {
            Upgrades.UpgradeStarted -= UpgradeEvent;
            Upgrades.UpgradeCollected -= UpgradeEvent;
            Upgrades.WorkerCountChanged -= WorkerChanged;
        }

        [UsedImplicitly]
        public IEnumerator Start() {
            yield return new WaitForRulesAndProgress();
            UpdateText();
        }

        private void UpgradeEvent(Upgrade obj) {
            UpdateText();
        }

        private void UpdateText() {
            // Until both services exist the label keeps its previous text, which is why Start
            // refreshes again once rules and progress are ready.
            if (Upgrades.HasInstance() && BuildingService.HasInstance()) {
                string workers = Upgrades.Instance.AvailableWorkers(UpgradeType.Building) + "/" + LoginServer.Workers;
                text.text = workers;
            }
        }
    }
}
