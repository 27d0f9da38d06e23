/*
 * Provides the shared behaviour of upgrade dialogs that show one UpgradeRule. Open reads an
 * UpgradeEntity from the FSM stack and hands it to the subclass's Initialize, which fills the
 * title, description and preview. OnUpgrade checks free workers and cost before starting an
 * upgrade, then waits for the UpgradeStarted event to close the panel. Closing for a building
 * clears the state stack and returns to the village, where the building is selected; other
 * upgrades just go back one state.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using Brimedor.Preview;
using Brimedor.StateMachine;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village.UI
{
  /// <summary>
  /// Context object placed on the FSM stack for the panel's scene state, naming the rule and level
  /// to show.
  /// </summary>
  public class UpgradeEntity
  {
    public UpgradeRule UpgradeRule { set; get; }
    public int Level { set; get; }
  }

  public abstract class EntityPanel<T> : StateDialogSingleton<T> where T : class
  {
    [SerializeField]
    [RuleName("Upgrades")]
    private string debugUpgradeRuleName;
    [SerializeField] private int debugUpgradeLevel;

    [SerializeField] private Polyglot.LocalizedText screenTitle;
    [SerializeField] private UpgradePreview preview;
    [SerializeField] private Polyglot.LocalizedText description;
    [SerializeField] private FSMState offState;
    
    public UpgradeRule UpgradeRule { set; get; }

    [UsedImplicitly]
    public override IEnumerator Start()
    {
      while (WaitForRulesAndProgress.Wait)
      {
        yield return null;
      }
      TurnOff();
    }
    
    public static bool CanOpen(VillageEntity villageEntity)
    {
      if(villageEntity == null) return false;
      return CanOpen(villageEntity.Upgrade);
    }

    /// <summary>
    /// A panel can open when the upgrade can be upgraded now, or when a required upgrade exists
    /// that OnShow can point to.
    /// </summary>
    public static bool CanOpen(Upgrade upgrade)
    {
      if (upgrade == null)
      {
        return false;
      }
      var canUpgrade = Upgrades.Instance.CanUpgrade(upgrade);
      var requiredUpgrade = Upgrades.Instance.RequiredUpgrade(upgrade);
      return canUpgrade || requiredUpgrade != null;
    }

    protected override void Open()
    {
      base.Open();
      var context = FSMStack.GetContext(Scene.State);
      var upgradeEnity = context as UpgradeEntity;
      if (upgradeEnity == null)
      {
        Log.ErrorNullRef("EntityPanel", "UpgradeEntity", this);
        return;
      }
      Initialize(upgradeEnity);
    }

    protected abstract void Initialize(UpgradeEntity upgrade);

    protected void Initialize(UpgradeRule upgrade, int level, string titleKey)
    {
      UpgradeRule = upgrade;
      screenTitle.Key = titleKey;
      description.Key = upgrade.DescLocalizationKey;
      // The previous preview is put away before a new one is created, and the dialog's renderers
      // are reset to hold only the new preview's effect.
      preview.Put();
      preview.UpgradeRule = upgrade;
      preview.Create(level, PlayerEntityService.PrefabLevel(upgrade, level), 0f);
      DialogPanel.ClearRenderers();
      DialogPanel.AddRenderer(preview.MaterialEffect);
    }

    protected void OnShow()
    {
      Sound.Instance.PlayClick();
      var isBuilding = UpgradeRule.Type == UpgradeType.Building;
      var data = Upgrades.Instance.Upgrade(UpgradeRule);
      var requiredUpgradeRule = Upgrades.Instance.RequiredUpgradeRule(data);
      // Jumps to the upgrade required before this one. The selection callback runs only on the
      // building path, after the village state is entered; other upgrades just go back one state.
      ClosePanel(isBuilding, () => VillageEntityPanel.Instance.SelectUpgrade(requiredUpgradeRule));
    }

    // Set task in play and close panel.
    protected void OnUpgrade()
    {
      if (UpgradeRule == null)
      {
        return;
      }
      Sound.Instance.PlayClick();
      // With no free worker for this upgrade type, a worker-busy screen is shown instead.
      var workerCount = Upgrades.Instance.AvailableWorkers(UpgradeRule.Type);
      if (workerCount <= 0)
      {
        SceneService.LoadWorkerBusy(this, UpgradeRule.Type);
        return;
      }
      var data = Upgrades.Instance.Upgrade(UpgradeRule);
      var cost = Upgrades.Instance.UpgradeCost(data);
      if (cost.CanAfford())
      {
        StartUpgradeAndClosePanel(data);
      }
      else
      {
        PopupService.Instance.ShowCantAffordPopup(cost, () => StartUpgradeAndClosePanel(data));
      }
    }

    private void StartUpgradeAndClosePanel(Upgrade data)
    {
      if (Tutorials.IsCurrentTutorialActionId(Location, TrollsModel.TutorialRules.ActionId.StartUpgrade))
      {
        Tutorials.FinishCurrentTutorial();
      }
      // Subscribes before starting the upgrade so the panel can close when UpgradeStarted fires
      // for this rule.
      StartUpgradeInternal();
      Upgrades.Instance.StartUpgrade(data);
    }

    private void OnUpgradeStarted(Upgrade obj)
    {
      var rule = Upgrades.UpgradeRule(obj);
      // Ignores other upgrades starting. The handler unsubscribes only on a match, so it closes
      // the panel once.
      if (rule == UpgradeRule)
      {
        Upgrades.UpgradeStarted -= OnUpgradeStarted;
        ClosePanel(rule.Type == UpgradeType.Building, () => BuildingService.SelectBuilding(this, obj));
      }
    }
    
    protected virtual void StartUpgradeInternal()
    {
      Upgrades.UpgradeStarted -= OnUpgradeStarted;
      Upgrades.UpgradeStarted += OnUpgradeStarted;
    }

    private void ClosePanel(bool isBuilding, Action buildingDone = null)
    {
      if (isBuilding)
      {
        ClearStackAndLoadVillage(buildingDone);
      }
      else
      {
        GoBack();
      }
    }

    private void GoBack()
    {
      Brimedor.StateMachine.FSMService.GoBackInStack();
    }

    private void ClearStackAndLoadVillage(Action done = null)
    {
      Brimedor.StateMachine.FSMService.ClearStack();
      ShowVillage(done);
    }

    private void ShowVillage(Action done = null)
    {
      // Switches state only when not already in the off state, and the callback runs in both
      // cases.
      if (!offState.IsCurrentState)
      {
        Brimedor.StateMachine.FSMService.Go(offState);
      }
      done?.Invoke();
    }
  }
}
