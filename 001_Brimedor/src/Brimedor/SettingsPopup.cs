/*
 * A singleton state dialog holding a serialized settings panel; opening it hands that panel's
 * UpdateLayout method to the inherited Open overload.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor
{
    public class SettingsPopup : StateDialogSingleton<SettingsPopup>
    {
        [SerializeField] private SettingsPanel settingsPanel;

        public SettingsPanel SettingsPanel
        {
            get { return settingsPanel; }
            set { settingsPanel = value; }
        }

        protected override void Open()
        {
            // The panel is read through the property here, so settingsPanel must be assigned
            // before Open runs.
            Open(SettingsPanel.UpdateLayout);
        }
    }
}
