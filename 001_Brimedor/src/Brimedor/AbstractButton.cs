/*
 * Button flavour of AbstractSelectable: after the base Awake runs, Awake hooks the abstract
 * OnClick to the Button's onClick event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor
{
    public abstract class AbstractButton : AbstractSelectable<Button, UnityAction>
    {
        public override void Awake()
        {
            base.Awake();
            AddListener(OnClick);
        }

        protected abstract void OnClick();

        public override void AddListener(UnityAction action)
        {
            if (Selectable != null)
            {
                Selectable.onClick.AddListener(action);
            }
        }

        public override void SetListener(UnityAction action)
        {
            if (Selectable == null)
            {
                return;
            }

            // Clearing first also drops the OnClick handler added in Awake, so the given action
            // becomes the only handler.
            Selectable.onClick.RemoveAllListeners();
            Selectable.onClick.AddListener(action);
        }
    }
}
