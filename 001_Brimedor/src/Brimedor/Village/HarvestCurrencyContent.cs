/*
 * Serializable UI group of a currency display and a button. Both UpdateLayout overloads only
 * forward to the currency display, and SetListener wires the button, so the caller decides what a
 * click does.
 */
namespace Brimedor.Village
{
	using System;
	using TrollsModel.Rules;
	using UnityEngine;
	using UnityEngine.Events;

	[Serializable]
	public class HarvestCurrencyContent : ContentPanel
	{
		[SerializeField]
		private CurrencyContent missingCurrency;

		[SerializeField]
		private ButtonContent button;

		public void UpdateLayout(CurrencyValue currencyCount, bool isLoading = false)
		{
			missingCurrency.UpdateLayout(currencyCount, isLoading);
		}

		public void UpdateLayout(Currency currency, int cost, bool isLoading = false)
		{
			missingCurrency.UpdateLayout(currency, cost, isLoading);
		}

		public void SetListener(UnityAction call)
		{
			button.SetListener(call);
		}
	}
}
