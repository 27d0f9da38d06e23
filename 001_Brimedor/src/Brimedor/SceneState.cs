/*
 * Asset pairing a scene path with a state-machine state and a stack flag; SceneService wraps every
 * one under Resources/SceneStates.
 */
using Brimedor.StateMachine;
using UnityEngine;


namespace Brimedor
{
	public class SceneState : ScriptableObject
	{
		[Scene]
		[SerializeField]
		private string scene;

		[SerializeField]
		private FSMState state;
		
		[SerializeField]
		private bool addToStack;
		
		public string Scene
		{
			get { return scene; }
			set { scene = value; }
		}

		public FSMState State
		{
			get { return state; }
			set { state = value; }
		}

		public bool AddToStack
		{
			get { return addToStack; }
			set { addToStack = value; }
		}
	}
}
