/*
 * Shows one level as a button tile. Assigning Level sets the localized title, a "Completed" or
 * "Not Completed" description and a tint on the button. Clicking first checks that the level and
 * its rule exist, then runs a coroutine that loads army selection for a level generated from that
 * rule. If the debug popup exists, the coroutine then toggles it on its Campaign tab.
 */
using System.Collections;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Campaign.UI
{
    public class LevelEntry : MonoBehaviour
    {
        [SerializeField]
        public LocalizedText nameText;

        [SerializeField]
        public Text descriptionText;

        [SerializeField]
        public Button button;

        [SerializeField]
        public Text buttonText;

        [SerializeField]
        private Color AvailableColor;

        [SerializeField]
        private Color UnavailableColor;

        [SerializeField]
        private Color CompletedColor;

        private Levels.Level level;

        /// <summary>
        /// The setter reads members of the value straight away, so assigning null throws, and the
        /// serialized references must already be wired.
        /// </summary>
        public Levels.Level Level
        {
            private get { return level; }
            set
            {
                level = value;
                Levels.UpdateLevelTitle(level.LevelRule, nameText);

                var levelState = level.Completed ? "Completed" : "Not Completed";
                descriptionText.text = levelState;

                // Completed status always wins. Otherwise Available picks AvailableColor and not
                // available picks UnavailableColor, so a completed level that is unavailable still
                // shows CompletedColor.
                var color = CompletedColor;
                if (!level.Completed)
                {
                    color = level.Available ? AvailableColor : UnavailableColor;
                }
                button.image.color = color;
            }
        }

        public void OnClick()
        {
            if(level == null)
            {
                Log.ErrorNullRef("GUI", "level", null);
                return;
            }
            if(level.LevelRule == null)
            {
                Log.ErrorNullRef("GUI", "level.LevelRule", null);
                return;
            }

            StartCoroutine(OpenArmySelection());
        }

        private IEnumerator OpenArmySelection()
        {
            yield return SceneService.LoadArmySelection(
                behaviour: this,
                generated: Templates.Instance.GenerateLevel(Level.LevelRule, 0));

            // The popup toggle runs only after the army-selection load has yielded back.
            if (Debug.DebugPopup.HasInstance())
            {
                Debug.DebugPopup.Instance.Toggle(Debug.DebugPopup.TabIndex.Campaign);
            }
        }
    }
}
