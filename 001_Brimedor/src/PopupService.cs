/*
 * Entry point for opening and closing popups. Each Show method wraps its arguments in a
 * DialogPopupContext or SystemPopupContext, or passes a text key, and asks SceneService to load
 * the matching popup scene. The can't-afford path turns a cost into a missing-currency popup for
 * gold or supply, or into the gem shop for gems. Closing sends the popup scene's state machine to
 * the state set in the inspector.
 */
using System;
using JetBrains.Annotations;
using Brimedor;
using static Brimedor.DialogPopup;
using Brimedor.StateMachine;
using static Brimedor.SystemPopup;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Events;

public class PopupService : ServiceSingleton<PopupService>
{
    #region Inspector Stuff

    /// <summary>
    /// The close methods use the state machines of these inspector-assigned scenes.
    /// </summary>
    [UsedImplicitly] [SerializeField] private SceneState dialogScene;
    [UsedImplicitly] [SerializeField] private SceneState systemPopupScene;
    [UsedImplicitly] [SerializeField] private SceneState bannerScene;
    /// <summary>
    /// State that the dialog and system popup machines are sent to when they close.
    /// </summary>
    [UsedImplicitly] [SerializeField] private StateDesc offState;

    #endregion

    #region public
    
    public void ShowBannerPopup(string textKey)
    {
        SceneService.LoadBannerPopup(this, textKey);
    }

    /// <summary>
    /// Takes localization keys for the context constructor. ShowDialogPopupLocalized instead takes
    /// finished text and passes it through OpenLocalized. Missing cancel arguments default to null.
    /// </summary>
    public void ShowDialogPopup(
        string titleKey, string descriptionKey,
        string okButtonKey, UnityAction okButtonAction = null,
        string cancelButtonKey = null, UnityAction cancelButtonAction = null
        )
    {
        DialogPopupContext dialogPopupContext = new DialogPopupContext(
            titleKey, descriptionKey,
            okButtonKey, okButtonAction, 
            cancelButtonKey, cancelButtonAction
            );
        SceneService.LoadDialogPopup(this, dialogPopupContext);
    }

    public void ShowDialogPopupLocalized(
        string titleText, string descriptionText,
        string okButtonText, UnityAction okButtonAction = null,
        string cancelButtonText = null, UnityAction cancelButtonAction = null
        )
    {
        DialogPopupContext dialogPopupContext = new DialogPopupContext();
        dialogPopupContext.OpenLocalized(
            titleText, descriptionText, 
            okButtonText, okButtonAction, 
            cancelButtonText, cancelButtonAction
        );
        SceneService.LoadDialogPopup(this, dialogPopupContext);
    }

    public void ShowSystemPopup(string titleText, string descriptionText,  UnityAction<string> callback, params string[] buttons)
    {
        SystemPopupContext systemPopupContext = new SystemPopupContext(titleText, descriptionText, callback, buttons);
        SceneService.LoadSystemPopup(this, systemPopupContext);
    }

    /// <summary>
    /// Routes by cost type. Gold and Supply show the shortfall and pass finishSuccess on. Gems
    /// opens the gem shop with the full cost and does not use finishSuccess. None, and any type
    /// without a case here, such as Tickets, shows nothing.
    /// </summary>
    public void ShowCantAffordPopup(CurrencyValue cost, Action finishSuccess = null)
    {
        switch (cost.Type)
        {
            case Currency.None:
                break;
            case Currency.Gold:
                ShowCantAffordGoldPopup(cost, finishSuccess);
                break;
            case Currency.Supply:
                ShowCantAffordSupplyPopup(cost, finishSuccess);
                break;
            case Currency.Gems:
                ShowCantAffordGemsPopup(cost);
                break;
        }
    }

    private void ShowCantAffordSupplyPopup(CurrencyValue cost, Action finishSuccess)
    {
        int current = Currencies.Get(Currency.Supply);
        // The shortfall is the cost minus the current balance, so a cost of 500 with 320 held asks
        // for 180. A balance at or above the cost gives zero or less.
        int amount = cost.Value - current;
        SceneService.LoadMissingCurrency(this,
            new CurrencyValue {Value = amount, Type = Currency.Supply},
            finishSuccess
            );
    }

    private void ShowCantAffordGoldPopup(CurrencyValue cost, Action finishSuccess)
    {
        int current = Currencies.Get(Currency.Gold);
        // Same shortfall sum as the supply popup, here against the gold balance.
        int amount = cost.Value - current;
        SceneService.LoadMissingCurrency(this,
            new CurrencyValue {Value = amount, Type = Currency.Gold},
            finishSuccess
            );
    }

    private void ShowCantAffordGemsPopup(CurrencyValue cost)
    {
        SceneService.LoadGemShop(this, cost.Value);
    }

    public void CloseDialogPopup()
    {
        GoBackInStackOrClose(dialogScene);
    }

    public void CloseSystemPopup()
    {
        GoBackInStackOrClose(systemPopupScene);
    }

    #endregion
    
    #region private

    /// <summary>
    /// An unassigned scene is logged and ignored. Otherwise that scene's state machine is sent to
    /// offState.
    /// </summary>
    private void GoBackInStackOrClose(SceneState scene)
    {
        if (scene == null)
        {
            Log.ErrorNullRef("GUI.Popup", "scene", this);
            return;
        }

        FSMService.Go(scene.State.FSM, offState);
    }
    
    #endregion
}
