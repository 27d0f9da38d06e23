/*
 * TutorialElement that also holds a UI Button reference, set in the inspector or through Button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
    public class TutorialButtonElement : TutorialElement
    {
        #region Inspector
        [SerializeField]
        private Button button;
        #endregion

        #region Property
        public Button Button { get { return button; } set { button = value; } }
        #endregion
    }
}
