/*
 * A Toggle that copies its isOn value into an Animator bool named IsOn. It re-syncs at start, on
 * enable, on every selection-state transition and after each click, so the animation follows the
 * toggle state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Checks = JetBrains.Annotations;

namespace Brimedor.UI
{
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("UI/Animated Toggle", 31)]
    public class AnimatedToggle : Toggle
    {
        protected override void Start()
        {
            base.Start();
            ToggleAnimation();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ToggleAnimation();
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);
            ToggleAnimation();
        }

        private void ToggleAnimation()
        {
            // Returns without doing anything when there is no animator, the animator is inactive,
            // or it has no controller to hold the IsOn parameter.
            if (animator == null || !animator.isActiveAndEnabled || animator.runtimeAnimatorController == null)
                return;

            animator.SetBool("IsOn", isOn);
        }

        public void SetDirty()
        {
            ToggleAnimation();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // A click changes isOn inside the base handler, so syncing afterwards reads the new
            // value.
            SetDirty();
        }
        
        [Checks.UsedImplicitly]
		public void Toggle(BaseEventData data) {
			// Inverts the toggle value from a callback that passes BaseEventData, such as an event
			// trigger.
			isOn = !isOn;
		}
        
    }
}
