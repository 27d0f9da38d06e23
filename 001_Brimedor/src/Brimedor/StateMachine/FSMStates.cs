/*
 * Serializable pairing of one state machine descriptor with a list of its states, answering
 * whether a given machine and state, or the machine's current state, belong to that set.
 */
namespace Brimedor.StateMachine {

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class FSMStates {
	[SerializeField]
	private FSMDesc fsm;
	[SerializeField]
	private List<StateDesc> states;

	public FSMDesc FSM
	{
		get { return fsm; }
		set { fsm = value; }
	}

    public List<StateDesc> States {
        get { return states; }
        set { states = value; }
    }

    public bool Is(FSMDesc fsmDescriptor, StateDesc stateDesc) {
        return fsm == fsmDescriptor && States.Contains(stateDesc);
    }

	public bool IsCurrent {
		get { return States.Contains( FSM.CurrentState ); }
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		sb.Append( FSM.Name );
		sb.Append( "->" );
		// Each name is followed by a comma, so two states print as "M->A,B," with a trailing
		// separator.
		foreach ( StateDesc state in States) {
			sb.Append( state.Name );
			sb.Append( "," );
		}
		return sb.ToString();
	}
}
}
