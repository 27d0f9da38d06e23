/*
 * Builds a row of tab buttons at run time and lets code select a tab by index. Each AddTab call
 * clones the button prefab into the layout and joins its Toggle to the shared ToggleGroup. It also
 * binds the toggle's state to the active state of one content object, so the group's one-on rule
 * shows one tab at a time. The toggles list keeps the order of AddTab calls, and SelectTab(int)
 * indexes into it.
 */
using System.Collections.Generic;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
    public class TabController : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private GameObject tabButton;

        [UnityEngine.SerializeField]
        private LayoutGroup layout;

        [UnityEngine.SerializeField]
        private ToggleGroup group;

        private UnityEngine.UI.Toggle defaultToggle;

        private readonly List<Toggle> toggles = new List<Toggle>();

        public void AddTab(string label, GameObject tab)
        {
            GameObject instance = this.layout.transform.InstantiateChild(this.tabButton);
            instance.transform.SetParent(this.layout.transform, false);

            Toggle tabToggle = instance.GetComponent<Toggle>();
            this.group.RegisterToggle(tabToggle);
            tabToggle.group = this.group;

            tabToggle.onValueChanged.AddListener(isOn =>
            {
                tab.SetActive(isOn);
            });

            // A LocalizedText child named Label takes the string as a lookup key. Without one, a
            // plain Text named Label shows it verbatim, and with neither the button stays
            // unlabeled.
            LocalizedText localizedText = instance.transform.FindComponent<LocalizedText>("Label");

            if (localizedText != null)
            {
                localizedText.Key = label;
            }
            else
            {
                UnityEngine.UI.Text text = instance.transform.FindComponent<UnityEngine.UI.Text>("Label");

                if (text != null)
                {
                    text.text = label;
                }
            }

            this.toggles.Add(tabToggle);
        }

        private void SelectTab(UnityEngine.UI.Toggle toggle)
        {
            if (toggle == null)
            {
                Log.ErrorNullRef("Tab", "toggle", this);
                return;
            }

            // Setting false and then true makes the toggle report a change to on even when it was
            // already on, so the tab content is activated again.
            toggle.isOn = false;
            toggle.isOn = true;

            this.group.NotifyToggleOn(toggle);
        }

        public void SelectTab(int i)
        {
            // Indexes outside the list are ignored without a log.
            if(i >= 0 && i < this.toggles.Count)
            {
                this.SelectTab(this.toggles[i]);
            }
        }
    }
}
