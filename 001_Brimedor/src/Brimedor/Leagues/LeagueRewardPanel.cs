/*
 * A reward dialog that shows one ticket in its currency counter when opened. Its claim button goes
 * back one step in the state stack.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Brimedor.Leagues
{
	public class LeagueRewardPanel : StateDialogSingleton<LeagueRewardPanel>
	{
		[SerializeField]
		CurrencyCountPanel currencyCounter = null;

		[SerializeField]
		ButtonContent claimButton = null;

		protected override void Open()
		{
			base.Open();

			currencyCounter.UpdateTickets(1);
			claimButton.SetListener(OnClaim);
		}

		void OnClaim()
		{
			Brimedor.StateMachine.FSMService.GoBackInStack();
		}
	}
}
