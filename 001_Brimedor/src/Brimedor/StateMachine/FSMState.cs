/*
 * Serializable pairing of a state machine descriptor with one of its states; OnClick asks
 * FSMService to move that machine to the state, passing the clicking component's name.
 */
namespace Brimedor.StateMachine {

using System;
using UnityEngine;

[Serializable]
public class FSMState {
	[SerializeField]
	private FSMDesc fsm;
	[SerializeField]
	private StateDesc state;

	[NonSerialized]
	private bool isCurrentState;

	public FSMDesc FSM
	{
		get { return fsm; }
		set { fsm = value; }
	}

	public StateDesc State
	{
		get { return state; }
		set { state = value; }
	}

	public bool IsCurrentState {
		get {
			// False when no machine is assigned, even if State is also null.
			return FSM != null && FSM.CurrentState == State;
		}
	}

	public void OnClick( Component compo) {
        Go(compo);
    }

	private void Go( Component compo) {
		FSMService.Go(FSM, State, compo.name );
	}

    public bool Is(FSMDesc fsmDescriptor, StateDesc stateDesc) {
        return FSM == fsmDescriptor && State == stateDesc;
    }

	public override string ToString() {
		return (FSM != null ? FSM.Name : "(null)") + "->" + (State != null ? State.Name : "(null)");
	}
}
}
