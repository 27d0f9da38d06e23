using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor {
    /// <summary>
    /// Dialog with already localized texts and a row of buttons; a press passes the button's text
    /// to the callback. Fed through a static Context set before opening.
    /// </summary>
    public class SystemPopup : StateDialogSingleton<SystemPopup> {

        [SerializeField]
        private Text titleLabel;

        [SerializeField]
        private Text descriptionLabel;

        /// <summary>
        /// One per possible choice, each with a Text below its button; unused ones are hidden.
        /// </summary>
        [SerializeField]
        private List<ButtonContent> buttons;

        public class SystemPopupContext {
            public string Title;
            public string Description;
            public UnityAction<string> Callback;
            public string[] Buttons;

            public SystemPopupContext(string title, string description, UnityAction<string> callback, string[] buttons) {
                Title = title;
                Description = description;
                Callback = callback;
                Buttons = buttons;
            }
        }

        public static SystemPopupContext Context {
            get;
            set;
        }

        protected override void Open() {
            base.Open();
            Initialize(Context);
        }

        private void Initialize(SystemPopupContext context) {
            titleLabel.text = context.Title;
            descriptionLabel.text = context.Description;

            for (int i = 0; i < buttons.Count; i++) {
                ButtonContent button = buttons[i];
                bool used = context.Buttons != null && i < context.Buttons.Length;
                button.SetActive(used);
                if (!used) {
                    continue;
                }
                string choice = context.Buttons[i];
                button.Button.GetComponentInChildren<Text>().text = choice;
                button.SetListener(() => {
                    if (context.Callback != null) {
                        context.Callback(choice);
                    }
                });
            }
        }
    }
}
