/*
 * A back button that pops the state-machine stack when clicked. When content is assigned, that
 * content is shown only while the stack holds more than one entry and the top entry is the
 * configured state.
 */
using Brimedor;
using Brimedor.StateMachine;

using UnityEngine;

public class ArmySelectionBackButton : AbstractButton
{
	[SerializeField] private GameObject content;
	[SerializeField] private FSMState fsmState;

	public override void Awake()
	{
		base.Awake();

		if (content != null)
		{
			FSMService.AddStateChangedListener(ActivateContent, fsmState.FSM);
		}
	}

	public void OnDestroy()
	{
		FSMService.StateChanged -= ActivateContent;
	}

	private void ActivateContent(FSMDesc fsmDesc, StateDesc stateDesc)
	{
		// With one entry or fewer there is nothing to go back to, so the content stays hidden.
		bool active = FSMStack.Count > 1;
		if (active)
		{
			var currentStateEntry = FSMStack.Peek();
			var currentState = currentStateEntry != null ? currentStateEntry.FSMState : null;
			active = currentState != null && currentState.Is(fsmState.FSM, fsmState.State);
		}

		content.SetActive(active);
	}

	protected override void OnClick()
	{
		FSMService.GoBackInStack();
	}
}
