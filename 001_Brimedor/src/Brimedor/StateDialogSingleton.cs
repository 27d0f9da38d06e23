/*
 * A generic base for state-driven dialog singletons that shows and hides a Content object and
 * routes open and close animation through an optional DialogPanel. Start waits each frame until
 * WaitForRulesAndProgress.Wait clears, then turns the content off so the dialog begins closed.
 * Toggle calls Open or Close only when the requested visibility differs from IsOpen. Open sets
 * IsOpen true. Close lets the panel run its close and then calls TurnOff as the callback, or turns
 * off at once when there is no panel. IsOpen becomes false only in TurnOff.
 */
using System.Collections;
using JetBrains.Annotations;
using TrollsModel;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor
{
public class StateDialogSingleton<TPopup> : AbstractStateSingleton<TPopup>
  where TPopup : class
{
    [RequiredField]
    [SerializeField]
    private DialogPanel dialogPanel;

    public DialogPanel DialogPanel
    {
        get
        {
            return dialogPanel;
        }
    }

    [SerializeField]
    private GameObject content;

    public GameObject Content
    {
        get
        {
            return content;
        }

        set
        {
            content = value;
        }
    }

    public bool IsOpen { get; set; }

    protected override void Initialize()
    {
        base.Initialize();
        // When a panel is assigned, Content must be non-null here, because its layer is read
        // without a check.
        if (DialogPanel != null)
        {
            DialogPanel.UpdateFSMState(Scene.State);
            DialogPanel.UpdateLayer(Content.layer);
        }
    }

    protected void ShowTutorialAtCloseButton(TrollsModel.TutorialRules.TutorialActionRule action, string textKey)
    {
        if (DialogPanel != null)
        {
            DialogPanel.ShowTutorialAtCloseButton(action.Force, action.Arrow, action.Focus, action.Tap, textKey);
        }
    }

    protected void ShowTutorialAtBackButton(TrollsModel.TutorialRules.TutorialActionRule action, string textKey)
    {
        if (DialogPanel != null)
        {
            DialogPanel.ShowTutorialAtBackButton(action.Force, action.Arrow, action.Focus, action.Tap, textKey);
        }
    }

    protected override void Toggle(bool toggle)
    {
        // Repeated requests for the state the dialog is already in do nothing.
        if (!IsOpen && toggle)
        {
            Open();
        }
        else if (IsOpen && !toggle)
        {
            Close();
        }
    }

    [UsedImplicitly]
    public override IEnumerator Start()
    {
        while (WaitForRulesAndProgress.Wait)
        {
            yield return null;
        }

        TurnOff();
    }

    protected virtual void Open()
    {
        Open(null);
    }

    protected void Open(UnityAction finished)
    {
        // With no Content it logs and returns before setting IsOpen, so the dialog stays marked
        // closed and the panel is not opened.
        if (Content == null)
        {
            Log.ErrorNullRef("GUI", "Content", this);
            return;
        }

        Content.SetActive(true);
        IsOpen = true;
        if (DialogPanel != null)
        {
            DialogPanel.Open(finished);
        }
    }

    protected virtual void TurnOff()
    {
        if (Content == null)
        {
            Log.ErrorNullRef("GUI", "Content", this);
            return;
        }

        IsOpen = false;
        Content.SetActive(false);
    }

    protected virtual void Close()
    {
        if (DialogPanel != null)
        {
            // TurnOff is passed as the completion callback, so IsOpen stays true until the panel
            // reports that closing has finished.
            DialogPanel.Close(TurnOff);
        }
        else
        {
            TurnOff();
        }
    }
}
}
