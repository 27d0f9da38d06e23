/*
 * Debug text shown above a unit with its buffs' status string. It is refreshed every frame and
 * moved to the unit's status bar anchor, and it is visible only while the StatusBars setting is on
 * and the string is non-empty.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
    public class DebugStatusbar : BehaviourExt
    {
        private Unit unit;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Text statusText;
        
        public Unit Unit
        {
            private get { return unit; }
            set
            {
                unit = value;
                // Assigning a unit refreshes at once, so the bar is correct before the next
                // Update.
                if (this.Unit == null)
                    return;
                UpdateStatusbar();
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (Unit == null)
            {
                // Without a unit the content is hidden.
                content.SetActive(false);
                return;
            }
            UpdateStatusbar();
        }

        private void UpdateStatusbar()
        {
            if (Unit == null)
                return;
            // With no buffs the visibility is left as it was.
            if (Unit.Buffs == null)
                return;
            var statusString = Unit.Buffs.DebugStatusString;
            bool show = Singleton<DebugSettings>.Instance.StatusBars && !string.IsNullOrEmpty(statusString);
            if (content != null)
                content.SetActive(show);
            if (!show)
                return;

            if (statusText != null)
                statusText.text = statusString;
            if (Transform != null)
                Transform.position = Unit.StatusbarPoint.position;
        }
    }

}
