/*
 * Generic base for UI controls that holds a serialized Unity Selectable and an optional tutorial
 * element and exposes interactability, while subclasses decide how handlers of type TAction
 * attach.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Brimedor
{
    public abstract class AbstractSelectable<TSelectable, TAction> : BehaviourExt
        where TSelectable : Selectable
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that scenes saved under the old field name "button".
        /// </summary>
        [SerializeField]
	    [FormerlySerializedAs("button")]
        private TSelectable selectable;

        [SerializeField]
        private TutorialButtonElement tutorialButtonElement;

        public TSelectable Selectable
        {
            get { return selectable; }
            set { selectable = value; }
        }

        public TutorialButtonElement TutorialElement
        {
            get { return tutorialButtonElement; }
            set { tutorialButtonElement = value; }
        }


        public bool Interactable
        {
            get { return Selectable.interactable; }
            set
            {
                Selectable.interactable = value;
            }
        }

        /// <summary>
        /// AddListener appends a handler, and SetListener replaces all existing ones.
        /// </summary>
        public abstract void AddListener(TAction action);
        public abstract void SetListener(TAction action);
    }
}
