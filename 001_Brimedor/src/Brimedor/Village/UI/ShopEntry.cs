/*
 * Shop row showing an offer's title and description; clicking buys the offer, and subclasses
 * override OnClick to react to the purchase.
 */
namespace Brimedor.Village.UI
{
	using Polyglot;
	using Shop;
	using UnityEngine;
	using UnityEngine.UI;

	public class ShopEntry : BehaviourExt
	{
		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private LocalizedText text;

		[SerializeField]
		private Button button;

		public Offer Offer { get; set; }

		public void UpdateLayout(Offer offer)
		{
			Offer = offer;

			title.Key = Offer.NameLocalizationKey;
			text.Key = Offer.DescLocalizationKey;

			// Clearing first keeps a single click handler even when the row is updated repeatedly.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(OnClick);
		}

		protected virtual void OnClick()
		{
			Offers.Purchase(Offer, null);
		}
	}
}
