/*
 * TutorialElement that also holds a SlotButton reference, set in the inspector or through Button.
 */
using Brimedor.Tutorial;
using UnityEngine;

namespace Brimedor
{
    public class TutorialSlotButtonElement : TutorialElement
    {
        #region Inspector
        [SerializeField]
        private SlotButton button;
        #endregion

        #region Property
        public SlotButton Button { get { return button; } set { button = value; } }
        #endregion
    }
}
