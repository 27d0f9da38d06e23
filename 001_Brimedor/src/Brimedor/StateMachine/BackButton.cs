/*
 * A button that steps the state machine back one entry in its stack, and shows its content only
 * while the stack holds more than one state. It subscribes to state changes in Start and
 * unsubscribes in OnDestroy.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.StateMachine
{
	public class BackButton : AbstractButton
	{
		[SerializeField]
		private GameObject content;

		public FSMState FSMState { get; set; }

		[UsedImplicitly]
		public new void Start()
		{
			if (content != null)
			{
				// Passes the assigned state's FSM, or null when FSMState is unset.
				FSMService.AddStateChangedListener(ActivateContent, (FSMState == null) ? null : FSMState.FSM);
			}
		}

		[UsedImplicitly]
		public void OnDestroy()
		{
			FSMService.StateChanged -= ActivateContent;
		}

		private void ActivateContent(FSMDesc fsmDesc, StateDesc stateDesc)
		{
			content.SetActive(FSMStack.Count > 1);
		}

		protected override void OnClick()
		{
			FSMService.GoBackInStack();
		}

		public void UpdateLayer(int layer)
		{
			content.layer = layer;
		}

		public void SetActive(bool b)
		{
			content.SetActive(b);
		}
	}
}
