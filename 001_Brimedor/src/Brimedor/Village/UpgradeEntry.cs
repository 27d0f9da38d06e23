/*
 * Drives one row of the upgrade list: it shows the name, description and preview for an upgrade
 * rule and decides which action buttons appear. Assigning UpgradeRule looks up the player's
 * Upgrade record, and that record's setter runs UpdateLayout. UpdateLayout rebuilds the preview,
 * sets button texts and listeners and registers buttons with the tutorial controller. It ends in
 * UpdateExistingData, which recomputes the visible buttons from the Upgrades singleton. Click
 * handlers verify the rule and record first, then open other scenes. Put unregisters tutorial
 * buttons and returns pooled preview pieces.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Brimedor.Preview;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.Village
{
public class UpgradeEntry : BehaviourExt
{
    [SerializeField] public LocalizedText nameText, DescText;
    [State("Brimedor")][SerializeField] UpgradePreview preview;
    [SerializeField][State("Brimedor")]ProgressSlider progressSlider;

    [State("Brimedor")][SerializeField] ButtonContent upgradeButton;
    [SerializeField]LocalizedText upgradeButtonText;

    [State("Brimedor")][SerializeField] ButtonContent unlockButton;
    [SerializeField] LocalizedText unlockButtonText;

    [State("Brimedor")][SerializeField] CurrencyButtonContent speedUpButton;
    [State("Brimedor")][SerializeField] ButtonContent collectButton;
    [State("Brimedor")][SerializeField] ButtonContent selectButton;
    [State("Brimedor")][SerializeField] ButtonContent infoButton;

    [State("Brimedor")][SerializeField] TextContent requiredUpgrade, requiredCollect;
    [SerializeField] ButtonContent requiredUpgradeButton; 

    [NonSerialized] private Upgrade upgrade;
    [NonSerialized] private UpgradeRule upgradeRule;

    [SerializeField] DebugUpgradeEntry debug;

    /// <summary>
    /// When true, every action button and prompt among those ToggleButtons sets is hidden, and only
    /// the select button is shown.
    /// </summary>
    public bool Army { get; set; }
    
    public UpgradeRule UpgradeRule
    {
        get { return upgradeRule; }
        set
        {
            upgradeRule = value;
            if (upgradeRule != null)
            {
                nameText.Key = upgradeRule.NameLocalizationKey;
                DescText.Key = upgradeRule.DescLocalizationKey;

                // The record is looked up by UpgradedEntityName. Assigning null clears the rule
                // but keeps the previous Upgrade and texts.
                Upgrade = Upgrades.Instance.Upgrade(upgradeRule.UpgradedEntityName);
            }
        }
    }

    public Upgrade Upgrade
    {
        get { return upgrade; }
        private set
        {
            upgrade = value;
            if (upgrade == null)
            {
                Log.ErrorNullRef("UpgradeEntry", "UpgradeData for "+(UpgradeRule != null ? UpgradeRule.Name : "UpgradeRule (null)"), this);
            }
            // UpdateLayout runs even when upgrade is null; the entry is then laid out as level 0.
            UpdateLayout();
        }
    }

    public IAlpha MaterialEffect
    {
        get { return preview.MaterialEffect; }
    }

    private void ToggleButtons(bool canUnlock, bool canUpgrade, bool collect, bool select, bool speedUp, bool isRequiredUpgrade, bool isRequiredCollect)
    {
        unlockButton.SetActive(canUnlock);
        upgradeButton.SetActive(canUpgrade);
        collectButton.SetActive(collect);
        selectButton.SetActive(select);
        speedUpButton.SetActive(speedUp);
        requiredUpgrade.SetActive(isRequiredUpgrade);
        requiredCollect.SetActive(isRequiredCollect);
    }

    public void UpdateExistingData()
    {
        // A missing record counts as level 0, which also gives the preview full decolor (1)
        // instead of none (0).
        int level = Upgrade != null ? Upgrade.Level : 0;
        float decolor = level > 0 ? 0f : 1f;
        preview.UpdateData(level, PlayerEntityService.PrefabLevel(upgradeRule, level), decolor);
        progressSlider.UpdateUpgrade(Upgrade);

        // The slider's visibility after UpdateUpgrade is the in-progress signal that every flag
        // below uses.
        bool inProgress = progressSlider.IsActive;

        int availableWorkers = Singleton<Upgrades>.Instance.AvailableWorkers(upgradeRule.Type);

        var army = Army;

        bool canUnlock = Upgrades.Instance.CanUnlock(Upgrade) && !army && !inProgress;
        // Unlock takes priority: when both unlock and upgrade are possible, only the unlock button
        // appears.
        bool canUpgrade = Upgrades.Instance.CanUpgrade(Upgrade) && !army && !inProgress && !canUnlock;
        bool isReadyForCollect = Upgrades.Instance.CanCollect(Upgrade) && !army && !inProgress;
        RequiredUpgrade required = Upgrades.Instance.RequiredUpgrade(Upgrade);
        // The first completed upgrade of the same type as this entry; it both triggers the collect
        // prompt and supplies the name shown in it.
        var finished = Singleton<Upgrades>.Instance.CompletedUpgrades.FirstOrDefault(up => up != null && Upgrade != null && up.Type == Upgrade.Type);

        // The collect prompt needs no free worker for this type plus a finished upgrade of the
        // same type; for example, 0 workers with a finished item shows it, while 1 free worker
        // hides it.
        bool isRequiredCollect = 0 == availableWorkers && finished != null && !inProgress && !army && !isReadyForCollect;
        // The required-upgrade prompt is a fallback, shown only when no action button and no
        // collect prompt applies, and never for ultimates.
        bool isRequiredToUpgrade = !isRequiredCollect && required != null && required.Upgrade != null && !inProgress && !army && !canUnlock && !canUpgrade && !isReadyForCollect && upgradeRule.Type != UpgradeType.Ultimate;

        speedUpButton.UpdateButton(Upgrade);
        // Arguments follow ToggleButtons' order: select follows army mode, and speed-up shows only
        // while in progress outside army mode.
        ToggleButtons(canUnlock, canUpgrade, isReadyForCollect, army, inProgress && !army, isRequiredToUpgrade, isRequiredCollect);

        // Parameters are filled only when the label is visible, which ToggleButtons has just
        // decided.
        if (requiredUpgrade.IsActive && required != null)
        {
            requiredUpgrade.SetParameters(Localization.Get(required.Upgrade.NameLocalizationKey), required.Level);
        }

        if (requiredCollect.IsActive && finished != null)
        {
            requiredCollect.SetParameter(Localization.Get(finished.NameLocalizationKey));
        }

        debug.UpdateUpgrade(Upgrade);
    }

    void UpdateLayout()
    {
        UpdatePreview();

        unlockButtonText.Key = UpgradeRule.UnlockKey;
        if (string.IsNullOrEmpty(unlockButtonText.Key))
        {
            Log.ErrorNullRef("UpgradeEntry", "UnlockKey for " + UpgradeRule.Name, null);
        }
        unlockButton.SetListener(OnUnlockClick);

        upgradeButtonText.Key = UpgradeRule.UpgradeKey;
        if (string.IsNullOrEmpty(upgradeButtonText.Key))
        {
            Log.ErrorNullRef("UpgradeEntry", "UpgradeKey for " + UpgradeRule.Name, null);
        }
        upgradeButton.SetListener(OnUpgradeClick);
        // Each registration here is undone by RemoveElement in Put; the unlock and
        // required-upgrade buttons are not registered.
        Tutorial.TutorialController.AddTutorialElement(upgradeButton);
        
        collectButton.SetListener(OnCollectClick);
        Tutorial.TutorialController.AddTutorialElement(collectButton);

        selectButton.SetListener(OnSelectClick);
        Tutorial.TutorialController.AddTutorialElement(selectButton);

        speedUpButton.SetListener(OnSpeedUpClick);
        Tutorial.TutorialController.AddTutorialElement(speedUpButton);
        
        infoButton.SetListener(OnInfoClick);
        Tutorial.TutorialController.AddTutorialElement(infoButton);

        requiredUpgradeButton.SetListener(OnShowClick);

        UpdateExistingData();
    }

    void UpdatePreview()
    {
        // Pieces from the previous rule go back to the pool before the new rule's preview is
        // created.
        preview.Put();
        preview.UpgradeRule = UpgradeRule;
        // The level comes from the Upgrades singleton by rule name, while the prefab level comes
        // from the Upgrade record, or 0 when there is none.
        preview.Create(Singleton<Upgrades>.Instance.UpgradeLevel(UpgradeRule.Name), PlayerEntityService.PrefabLevel(upgradeRule, upgrade != null ? upgrade.Level : 0));
    }

    void OnCollectClick()
    {
        if (!VerifyUpgrade("OnCollectClick")) 
            return;

        Sound.Instance.PlayClick();
        FinishTutorial(ActionId.CollectUpgrade);
        Upgrades.Instance.CollectUpgrade(Upgrade, OnCollected);
    }

    void OnSpeedUpClick()
    {
        if (!VerifyUpgrade("OnSpeedUpClick")) 
            return;

        Sound.Instance.PlayClick();
        FinishTutorial(ActionId.HurryUpgrade);
        // Both this and the collect click pass OnCollected on, so either path can end in the
        // collect scene.
        InProgress.SpeedUpIfWeCanAfford(Upgrade, OnCollected);
    }

    void OnSelectClick()
    {
        if (!VerifyUpgrade("OnSelectClick"))
            return;

        Sound.Instance.PlayClick();

        // The current state is popped before army selection loads; the final callback then selects
        // this rule there.
        StateMachine.FSMService.GoBackInStack();
        SceneService.LoadArmySelection(this, null, null, () => Brimedor.Army.ArmySelection.Instance.SelectUpgradeRule(UpgradeRule));
    }

    void OnShowClick()
    {
        if (!VerifyUpgrade("OnShowClick")) 
            return;

        Sound.Instance.PlayClick();

        var data = Upgrades.Instance.RequiredUpgrade(Upgrade);
        // Opens the upgrade screen for the required upgrade one level below the level it requires;
        // for example, a requirement of level 3 opens it at level 2.
        SceneService.LoadUpgrade(this, data.Upgrade.Rule, data.Level-1, null, null);
    }

    void OnInfoClick()
    {
        if(!VerifyUpgrade("OnInfoClick"))
            return;
        Sound.Instance.PlayClick();
        FinishTutorial(ActionId.OpenInfo);
        
        SceneService.LoadInfo(this, UpgradeRule, Upgrade.Level, null, null);
    }

    void OnUpgradeClick()
    {
        if (!VerifyUpgrade("OnUpgradeClick")) 
            return;
        
        Sound.Instance.PlayClick();
        FinishTutorial(ActionId.StartUpgrade);
        SceneService.LoadUpgrade(this, UpgradeRule, Upgrade.Level, null, null);
    }

    void OnUnlockClick()
    {
        if (!VerifyUpgrade("OnUnlockClick")) 
            return;

        Sound.Instance.PlayClick();
        FinishTutorial(ActionId.StartUpgrade);

        SceneService.LoadUnlock(this, UpgradeRule, Upgrade.Level, null, null);
    }

    /// <summary>
    /// Ends the current tutorial if it is waiting for this action in either the village or the army
    /// location; otherwise does nothing.
    /// </summary>
    void FinishTutorial(ActionId id)
    {
        if (Tutorials.IsCurrentTutorialActionId(LocationType.Village, id))
        {
            Tutorials.FinishCurrentTutorial();
        }
        else if (Tutorials.IsCurrentTutorialActionId(LocationType.Army, id))
        {
            Tutorials.FinishCurrentTutorial();
        }
    }

    /// <summary>
    /// Guards every click handler, since the handlers read UpgradeRule and Upgrade.Level.
    /// </summary>
    bool VerifyUpgrade(string click)
    {
        if (UpgradeRule == null)
        {
            Log.ErrorNullRef("UpgradeEntry", "UpgradeRule", this);

            return false;
        }

        if (Upgrade == null)
        {
            Log.ErrorNullRef("UpgradeEntry", "UpgradeData", this);

            return false;
        }

        return true;
    }

    [UsedImplicitly]
    public void LateUpdate()
    {
        // Keeps the progress slider moving each frame without recomputing buttons; those change
        // only through UpdateExistingData.
        if (Upgrade != null)
        {
            progressSlider.UpdateUpgrade(Upgrade);
        }
    }

    public void Put()
    {
        Brimedor.Tutorial.TutorialController.RemoveElement(upgradeButton);
        Brimedor.Tutorial.TutorialController.RemoveElement(collectButton);
        Brimedor.Tutorial.TutorialController.RemoveElement(selectButton);
        Brimedor.Tutorial.TutorialController.RemoveElement(speedUpButton);
        Brimedor.Tutorial.TutorialController.RemoveElement(infoButton);
        preview.Put();
    }

    void OnCollected()
    {
        SceneService.LoadCollect(this, Upgrade, true, null, null);
    }

    private void ShowTutorialAtButton(ButtonContent button, TutorialActionRule rule, string textKey)
    {
        // Without a tutorial element the button cannot show the hint, so the call logs and
        // returns.
        if (button.TutorialElement == null)
        {
            Log.ErrorNullRef("UpgradeEntry", "Button.TutorialElement", button.Button);
            return;
        }
        button.ShowTutorial(null, rule, textKey);
    }
    
    public void ShowTutorialAtCollectButton(TutorialActionRule rule, string textKey)
    {
        ShowTutorialAtButton(collectButton, rule, textKey);
    }

    public void ShowTutorialAtSpeedupButton(TutorialActionRule rule, string textKey)
    {
        ShowTutorialAtButton(speedUpButton, rule, textKey);
    }
    
    public void ShowTutorialAtUpgradeButton(TutorialActionRule rule, string textKey)
    {
        ShowTutorialAtButton(upgradeButton, rule, textKey);
    }

    public void ShowTutorialAtUnlockButton(TutorialActionRule rule, string textKey)
    {
        ShowTutorialAtButton(unlockButton, rule, textKey);
    }

    public void UpdateUnitAlpha(float alpha)
    {
        preview.UpdateUnitAlpha(alpha);
    }

    /// <summary>
    /// Lets other code trigger a collect with the same checks, sound and tutorial step as a click.
    /// </summary>
    public void Collect()
    {
        OnCollectClick();
    }
}
}
