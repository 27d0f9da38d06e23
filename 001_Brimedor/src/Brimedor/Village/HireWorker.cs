/*
 * State that offers a new worker. Initialize sets the "NEW_WORKER" title, shows a worker in the
 * source preview, and wires the button, after clearing old handlers, to open the worker shop.
 */
using System;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
    [Serializable]
    public class HireWorker : CurrentUpgradeState
    {
        [SerializeField] private LocalizedText title;
        [SerializeField] private Button button;

        public override void Initialize()
        {
            base.Initialize();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);

            title.Key = "NEW_WORKER";

            UpdateSource(null);
        }

        private void OnClick()
        {
            Singleton<AvailableUpgradePanel>.Instance.LoadWorkerShop();
        }
    }
}
