/*
 * Debug panel built on first enable, with buttons to toggle the debug button panel and clear the
 * save, toggles for fast skip and skipping tutorials, and an existing time-scale slider object.
 */
using UnityEngine;

namespace Brimedor.Debug
{
    public class DebugCheatPanel : AbstractDebugComponentPanel<DebugCheatPanel>
    {
        [SerializeField]
        GameObject timeScaleSlider;

        protected override void CreateComponents()
        {
            AddSettingsButton("Toggle Debug Buttons", Singleton<DebugButtonPanel>.Instance.Toggle);
            AddSettingsButton("Clear Save Game", DebugLibrary.Reset);

            AddSettingsToggle("Fast Skip", "FastSkip");
            AddSettingsToggle("Skip All Tutorials", "SkipTutorials");

            AddItem("Time Scale", timeScaleSlider);
        }
    }
}
