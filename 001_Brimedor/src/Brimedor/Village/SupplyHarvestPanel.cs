/*
 * Two supply dialogs. SupplyHarvestPanel shows the missing amount with no cost and harvests all
 * supply on click. SupplyOfferPanel loads one village offer asynchronously, shows it or the
 * no-offer message, and buys it on click.
 */
namespace Brimedor.Village
{
	using Brimedor.StateMachine;
	using Shop;
	using TrollsModel;
	using UnityEngine;

	public class SupplyHarvestPanel : MissingCurrencyPanel<SupplyHarvestPanel>
	{
		protected override void OnContentButton()
		{
			OnHarvestSupply();
		}

		protected override void UpdateLayout(MissingCurrencyContext context)
		{
			UpdateContent(context.CurrencyValue, CurrencyValue.None);
		}
	}

	public class SupplyOfferPanel : MissingCurrencyPanel<SupplyOfferPanel>
	{
		private Offer foundOffer;

		protected override void OnContentButton()
		{
			OnPurchaseSupply();
		}

		private void OnPurchaseSupply()
		{
			Sound.Instance.PlayClick();

			// With an offer, SuccessAndClose runs only when the purchase reports completion.
			if (foundOffer != null)
			{
				Offers.Purchase(foundOffer, SuccessAndClose);
				return;
			}

			SuccessAndClose();
		}

		protected override void UpdateLayout(MissingCurrencyContext context)
		{
			SetContentActive(ShopState.Loading);
			Offers.Instance.FindOne(LocationType.Village, OnOfferLoaded);
		}

		private void OnOfferLoaded(Offer offer)
		{
			// The loaded offer is kept for the click; a null offer switches to the no-offer panel.
			foundOffer = offer;
			UpdateContent(offer);
		}
	}
}
