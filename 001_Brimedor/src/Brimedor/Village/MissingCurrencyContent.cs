/*
 * Serializable UI group pairing the missing-currency display with a priced button, filled either
 * from an Offer (its content value and its price) or from explicit amount and cost values.
 */
namespace Brimedor.Village
{
	using System;
	using TrollsModel.Rules;
	using Shop;
	using UnityEngine;
	using UnityEngine.Events;

	[Serializable]
	public class MissingCurrencyContent : ContentPanel
	{
		[SerializeField]
		private CurrencyContent missingCurrency;
		[SerializeField]
		private CurrencyButtonContent button;

		public void UpdateLayout(Offer offer, bool isLoading = false)
		{
			UpdateLayout(offer.Content.CurrencyValue, offer.Price, isLoading);
		}

		public void UpdateLayout(CurrencyValue currencyCount, CurrencyValue cost, bool isLoading = false)
		{
			missingCurrency.UpdateLayout(currencyCount, isLoading);
			// The cost is passed even when it is CurrencyValue.None, as the harvest panels do.
			button.UpdateButton(cost, true);
		}

		public void SetListener(UnityAction call)
		{
			button.SetListener(call);
		}
	}
}
