/*
 * On Awake, sends the given state machine to the release state unless that state is already
 * current.
 */
using JetBrains.Annotations;
using Brimedor.StateMachine;
using UnityEngine;

public class BuildTargetFSM : MonoBehaviour
{
	[SerializeField]
	private FSMDesc fsm;

	[SerializeField]
	private StateDesc test;

	[SerializeField]
	private StateDesc debug;

	[SerializeField]
	private StateDesc demo;

	[SerializeField]
	private StateDesc release;

	[SerializeField]
	private StateDesc record;

	[UsedImplicitly]
	public void Awake()
	{
		StateDesc stateDesc = null;
		stateDesc = release;
		// Skips the transition when release is unassigned or when the FSM already sits in it.
		if (stateDesc != null && fsm.CurrentState != stateDesc)
		{
			FSMService.Go(fsm, stateDesc);
		}
	}
}
