using UnityEngine;

namespace Brimedor {
    /// <summary>
    /// Shown when a level is won: the stars earned and the trolls lost, from a static Context set
    /// before opening. Continue leaves the level for the village.
    /// </summary>
    public class LevelVictoryPanel : StateDialogSingleton<LevelVictoryPanel> {

        [SerializeField]
        private VictoryStars stars;

        [SerializeField]
        private IntLabel trollsLost;

        [SerializeField]
        private ButtonContent continueButton;

        public class VictoryContext {
            public int Stars;
            public int TrollsLost;
        }

        public static VictoryContext Context {
            get;
            set;
        }

        protected override void Open() {
            base.Open();
            // The stars light up from the panel's animation events, which read Stars.
            stars.Deactivate();
            stars.Stars = Context.Stars;
            trollsLost.Value = Context.TrollsLost;
            continueButton.SetListener(OnContinue);
        }

        private void OnContinue() {
            // Emptied without state changes, so loading the village enters it once, on an
            // empty stack.
            FSMStack.Stack.Clear();
            PausableSingleton<Stage>.Instance.DestroyAll();
            SceneService.LoadVillage(this);
        }
    }
}
