/*
 * Dialog that asks whether one type of push notification should be enabled. Callers set the static
 * Context before the dialog opens, and Open reads it to show the tutorial text and wire the yes
 * and no buttons. Either answer finishes the tutorial, stores the choice for that push type,
 * returns to the previous state and logs an analytics event.
 */
using System;
using Brimedor;
using Brimedor.StateMachine;
using TrollsModel.Push;
using TrollsModel.TutorialRules;
using UnityEngine;

public class PushPanel : StateDialogSingleton<PushPanel>
{
    public class PushContext
    {
        /// <summary>
        /// Text and Guide are read through Tutorial, so it must be set before either is read.
        /// </summary>
        public TutorialRule Tutorial { get; set; }
        public string Text { get { return Tutorial.TextLocalizationKey; } }
        public string Guide { get { return Tutorial.GuideLocalizationKey; } }

        public PushType Type { get; set; }
    }
    
    /// <summary>
    /// Static and shared by every opening. OnButton reads it again at click time to find the
    /// tutorial.
    /// </summary>
    public static PushContext Context { get; set; }

    #region Inspector Stuff

    [SerializeField] private Polyglot.LocalizedText text;
    [SerializeField] private ButtonContent yesButton;
    [SerializeField] private ButtonContent noButton;
    
    public Polyglot.LocalizedText Text { get { return text; } set { text = value; } }
    public ButtonContent YesButton { get { return yesButton; } set { yesButton = value; } }
    public ButtonContent NoButton { get { return noButton; } set { noButton = value; } }

    #endregion

    #region StateDialog

    protected override void Open()
    {
        base.Open();
        UpdateLayout(Context);
    }

    private void UpdateLayout(PushContext context)
    {
        Text.Key = context.Text;
        // The button handlers capture this context's type when the dialog opens.
        YesButton.SetListener(() => OnButton(context.Type, true));
        NoButton.SetListener(() => OnButton(context.Type, false));
        // Each opening counts as one ask for this push type.
        GameProgress.UpdatePushAskCount(context.Type);
    }

    #endregion

    #region PushPopupFunctions

    private void OnButton(PushType type, bool on)
    {
        Singleton<Tutorials>.Instance.FinishTutorial(Context.Tutorial);
        Singleton<LocalSettings>.Instance.SetPushEnabled(type, on);
        FSMService.GoBackInStack();
        AnalyticsService.LogEvent("Push", "Type", (int)type, "Enabled", on);
    }

    #endregion
}
