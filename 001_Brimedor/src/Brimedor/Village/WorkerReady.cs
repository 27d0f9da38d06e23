/*
 * Worker-ready panel. Initialize sets the title key and enables the button only when some building
 * can be upgraded. It also replaces the button's listeners, so one click selects a random
 * upgradable building in the available-upgrades panel.
 */
using System;
using Polyglot;
using TrollsModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
[Serializable]
public class WorkerReady : CurrentUpgradeState
{
    [SerializeField] LocalizedText title;
    [SerializeField] Button button;

    public override void Initialize()
    {
        base.Initialize();
        
        button.interactable = !(PlayerEntityService.RandomUpgradableEntityOfType(TrollsModel.Rules.UpgradeType.Building) == null);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);

        title.Key = "WAITING_FOR_ORDERS";

        UpdateSource(null);
    }

    void OnClick()
    {
        AvailableUpgradePanel.Instance.SelectRandomUpgradableEntityOfType(TrollsModel.Rules.UpgradeType.Building);
    }
}
}
