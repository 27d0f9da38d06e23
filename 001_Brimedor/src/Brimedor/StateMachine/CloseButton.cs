using UnityEngine;

namespace Brimedor.StateMachine
{
	/// <summary>
	/// Closes its screen: a screen on top of the stack goes back in the stack, any other screen's
	/// FSM returns to its default state.
	/// </summary>
	public class CloseButton : AbstractButton
	{
		[SerializeField]
		private GameObject content;

		public FSMDesc FSM { get; set; }

		protected override void OnClick()
		{
			FSMStack.Entry top = FSMStack.Peek();
			if (top != null && top.FSMState.FSM == FSM)
			{
				FSMService.GoBackInStack();
			}
			else
			{
				FSMService.Go(FSM, FSM.DefaultState);
			}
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
