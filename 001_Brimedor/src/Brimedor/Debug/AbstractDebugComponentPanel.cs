/*
 * Base for debug panels whose controls are built on the first OnEnable. Subclasses implement
 * CreateComponents and use the helpers, which bind sliders and toggles to DebugPopup settings by
 * name. Each control reads its stored value for its initial state and writes it back on change.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Debug
{
    public abstract class AbstractDebugComponentPanel<T> : UGUIComponentPanel<T> where T : class
    {
        [UsedImplicitly]
        public void OnEnable()
        {
            // A subclass can set Initialized back to false inside CreateComponents so the controls
            // are rebuilt on every enable.
            if (Initialized)
                return;
            Initialized = true;
            CreateComponents();
        }

        protected abstract void CreateComponents();

        public bool Initialized { get; protected set; } 

        protected void AddSettingsButton(string label, UnityAction action)
        {
            AddButton(string.Empty, label, action, true);
        }

        protected void AddSettingsSlider(string label, string settingsName)
        {
            // The slider range is fixed to 0 through 1, and the stored float is its starting
            // value.
            AddSlider(label, value => { DebugPopup.SetValue(settingsName, value); },
                DebugPopup.GetValue<float>(settingsName), 0, 1, false);
        }

        protected void AddSettingsToggle(string label, string settingsName)
        {
            AddToggle(label, value => { DebugPopup.SetValue(settingsName, value); }, DebugPopup.GetValue<bool>(settingsName));
        }
    }
}
