using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor
{
    /// <summary>
    /// Toggle counterpart of AbstractButton, which wires OnClick to onValueChanged in Awake.
    /// </summary>
    public abstract class AbstractToggle : AbstractSelectable<Toggle, UnityAction<bool>>
    {
        public override void Awake()
        {
            base.Awake();
            AddListener(OnClick);
        }

        protected abstract void OnClick(bool value);

        public override void AddListener(UnityAction<bool> action)
        {
            if (Selectable != null)
            {
                Selectable.onValueChanged.AddListener(action);
            }
        }

        /// <summary>
        /// Removes every value-changed listener, including the OnClick added in Awake, before
        /// adding the new one.
        /// </summary>
        public override void SetListener(UnityAction<bool> action)
        {
            if (Selectable == null)
            {
                return;
            }

            Selectable.onValueChanged.RemoveAllListeners();
            Selectable.onValueChanged.AddListener(action);
        }
    }
}
