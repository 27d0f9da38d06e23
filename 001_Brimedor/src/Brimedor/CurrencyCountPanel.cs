using UnityEngine;

namespace Brimedor
{
	/// <summary>
	/// Shows a count of a currency, such as the tickets a league reward gives.
	/// </summary>
	public class CurrencyCountPanel : BehaviourExt
	{
		[SerializeField]
		private IntLabel tickets;

		public void UpdateTickets(int count)
		{
			tickets.Value = count;
		}
	}
}
