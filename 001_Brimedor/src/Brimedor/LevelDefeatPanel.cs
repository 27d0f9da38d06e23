using UnityEngine;

namespace Brimedor {
    /// <summary>
    /// Shown when a level is lost or given up. Continue leaves the level for the village.
    /// </summary>
    public class LevelDefeatPanel : StateDialogSingleton<LevelDefeatPanel> {

        [SerializeField]
        private ButtonContent continueButton;

        public static DefeatContext Context {
            get;
            set;
        }

        protected override void Open() {
            base.Open();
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
