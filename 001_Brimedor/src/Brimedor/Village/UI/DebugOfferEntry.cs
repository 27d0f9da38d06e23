/*
 * Builds a debug row for one offer with its name, availability toggle, price field, product id and
 * a Purchase button that sends the stored offer to Offers.Purchase.
 */
using Brimedor.Village.Shop;
using UnityEngine;

namespace Brimedor.Village.UI
{
	public class DebugOfferEntry : UGUIComponentBehavior
	{
		public Offer Offer { get; set; }

		public void UpdateLayout(Offer offer)
		{
			Offer = offer;

			AddLabel("Offer.Name", Offer.Name);
			AddToggle("Offer.Available", null, Offer.Available);
			AddInput("Offer.Price", null, Offer.Price.ToString());

			AddButton(null, "Purchase", OnClick, Offer.Available);
			AddLabel("Rule.Name", offer.Name);
			AddLabel("ProductId", offer.ProductId);
		}

		protected virtual void OnClick()
		{
			Offers.Purchase(Offer);
		}
	}
}
