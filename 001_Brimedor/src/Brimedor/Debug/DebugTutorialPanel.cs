/*
 * Debug panel for tutorials. It shows the current tutorial, a sorted dropdown of all tutorials
 * with a Play button, the current tutorial and viewed flag for each location, and the finished
 * state of each step in the static Steps list. Refresh destroys and rebuilds all controls, so the
 * labels are a snapshot taken when the panel is built.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
    /// <summary>
    /// The panel that creates the debug panel for tutorials
    /// </summary>
    public class DebugTutorialPanel : AbstractDebugComponentPanel<DebugTutorialPanel>
    {
        /// <summary>
        /// The play button - enabled when a tutorial is selected
        /// </summary>
        private static Button playButton;

        /// <summary>
        /// The selected tutorial
        /// </summary>
        private static string selectedTutorial;

        /// <summary>
        /// Static and read on each build; entries added afterwards appear only after Refresh.
        /// </summary>
        public static readonly List<TutorialStep> Steps = new List<TutorialStep>();

        /// <summary>
        /// Creates the components.
        /// </summary>
        protected override void CreateComponents()
        {
            AddButton(null, "Refresh", Callback, true);
            AddLabel("Current", Tutorials.CurrentTutorial != null ? Tutorials.CurrentTutorial.Name : "null");

            var tutorialNames = Rules.Tutorials.Keys.ToList();
            // Sorted the same way as in Callback(int), so a dropdown index maps to the same name
            // in both places.
            tutorialNames.Sort();

            AddDropdown("Tutorials", tutorialNames, Callback, selectedTutorial);
            // Enabled only when a tutorial has been chosen; because selectedTutorial is static,
            // the choice survives a Refresh.
            playButton = AddButton(null, "Play", PlayTutorial, !string.IsNullOrEmpty(selectedTutorial));

            string[] locationNames = System.Enum.GetNames(typeof(LocationType));
            for(int i = 0; i < locationNames.Length; i++)
            {
                // Index i is cast straight to LocationType, so names and values line up only while
                // the enum runs 0, 1, 2... in declaration order.
                var tutorial = Tutorials.FindCurrentTutorial((LocationType)i);
                AddLabel(locationNames[i], tutorial != null ? tutorial.Name : "(null)");
                bool viewed = Singleton<GameProgress>.Instance.IsLocationViewed((LocationType)i);
                AddLabel("Viewed", viewed? "true": "false");
            }

            AddSeparator();
            AddSeparator();
            foreach (var tutorialStep in Steps)
            {
                var label = AddLabel(tutorialStep.Name + " (" + tutorialStep.AnalyticsId + ")", tutorialStep.Finished.ToString());
                // Unfinished steps are drawn in red.
                label.color = tutorialStep.Finished ? Color.white : Color.red;
            }
        }

        private void PlayTutorial()
        {
            // Runs the tutorial chosen in the dropdown; Play stays disabled until a choice is
            // made.
            var tutorial = Rules.Tutorials[selectedTutorial];
            Singleton<Tutorials>.Instance.PlayTutorial(tutorial);
        }

        /// <summary>
        /// Callbacks for when the dropdown triggers an event
        /// </summary>
        private void Callback(int arg0)
        {
            var tutorialNames = Rules.Tutorials.Keys.ToList();
            tutorialNames.Sort();

            selectedTutorial = tutorialNames[arg0];
            playButton.interactable = !string.IsNullOrEmpty(selectedTutorial);
        }

        /// <summary>
        /// Callbacks for when the refresh-button is pressed
        /// </summary>
        private void Callback()
        {
            // Clears the old controls before rebuilding; otherwise every refresh would append a
            // second set.
            DestroyItems();
            CreateComponents();
        }
    }

    /// <summary>
    /// Plain record of a tutorial step, listed by the panel with its analytics id and finished
    /// flag.
    /// </summary>
    public class TutorialStep
    {
        public string Name { get; set; }
        public int AnalyticsId { get; set; }
        public bool Finished { get; set; }
    }
}
