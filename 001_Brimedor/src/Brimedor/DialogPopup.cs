/*
 * Generic dialog with a title, a description, a confirm button and an optional cancel button. A
 * caller fills the static Context, either with localization keys through the key constructor or
 * with ready text through OpenLocalized, and then opens the popup. Open copies the texts into the
 * labels and keeps the two button actions, which the OkButton and CancelButton handlers later
 * invoke.
 */
using Brimedor.StateMachine;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor {
    public class DialogPopup : StateDialogSingleton<DialogPopup> {
        
        [SerializeField]
        private Text titleLabel;
        
        [SerializeField]
        private GameObject descriptionContent;
        [SerializeField]
        private Text descriptionLabel;

        [SerializeField]
        private Text okButtonLabel;
        [SerializeField]
        private GameObject okButton;

        [SerializeField]
        private Text cancelButtonLabel;
        [SerializeField]
        private GameObject cancelButton;

        public class DialogPopupContext {
            public string Title;
            public string Description;
            public string OkButton;
            public UnityAction OkButtonAction;
            public string CancelButton;
            public UnityAction CancelButtonAction;

            public DialogPopupContext() {
            }

            public DialogPopupContext(string titleKey, string descriptionKey, string okButtonKey, UnityAction okButtonAction = null, string cancelButtonKey = null, UnityAction cancelButtonAction = null) {
                // Each key goes through Localization.Get; a null cancel key stays null, which
                // later hides the cancel button.
                OpenLocalized(Localization.Get(titleKey), Localization.Get(descriptionKey), Localization.Get(okButtonKey), okButtonAction, cancelButtonKey != null ? Localization.Get(cancelButtonKey) : null, cancelButtonAction);
            }

            /// <summary>
            /// Assigns already localized text as is, with no lookup, and can refill an existing
            /// context.
            /// </summary>
            public void OpenLocalized(string titleText, string descriptionText, string okButtonText, UnityAction okButtonAction = null, string cancelButtonText = null, UnityAction cancelButtonAction = null) {
                Title = titleText;
                Description = descriptionText;
                OkButton = okButtonText;
                OkButtonAction = okButtonAction;
                CancelButton = cancelButtonText;
                CancelButtonAction = cancelButtonAction;
            }
        }

        public static DialogPopupContext Context {
            get; 
            set;
        }



        private UnityAction confirmAction;
        private UnityAction cancelAction;

        protected override void Open() {
            base.Open();
            // Context must be set before opening, since Initialize reads it without a null check.
            Initialize(Context);
        }

        private void Initialize(DialogPopupContext context) {
            titleLabel.text = context.Title;
            descriptionLabel.text = context.Description;
            okButtonLabel.text = context.OkButton;
            cancelButtonLabel.text = context.CancelButton;

            descriptionContent.SetActive(true);
            okButton.SetActive(true);
            // The confirm button is shown on every opening; the cancel button only when its text
            // is neither null nor empty.
            cancelButton.SetActive(!string.IsNullOrEmpty(context.CancelButton));

            // Actions are copied here, so assigning new actions to the context after opening does
            // not change what the buttons run.
            confirmAction = context.OkButtonAction;
            cancelAction = context.CancelButtonAction;
        }

        public void CancelButton() {
            // Only runs the stored action, if any; nothing here closes the popup.
            if (cancelAction != null) {
                cancelAction();
            }
        }
        public void OkButton() {
            if (confirmAction != null) {
                confirmAction();
            }
        }
    }
}
