/*
 * One pooled gold shop row that copies an offer's title, description, icon and price into the row.
 * Its button buys the offer, after which the gold shop list is rebuilt.
 */
namespace Brimedor.Village.UI
{
	using Polyglot;
	using Shop;
	using TrollsModel;
	using UnityEngine;
	using UnityEngine.UI;

	public class GoldShopEntry : BehaviourExt
	{
		[SerializeField]
		private LocalizedText title;

		[SerializeField]
		private LocalizedText text;

		[SerializeField]
		private Image image;

		[SerializeField]
		private ButtonContent button;

		[SerializeField]
		private IntLabel cost;

		public Offer Offer { get; set; }

		public void UpdateLayout(Offer offer)
		{
			Offer = offer;

			title.Key = Offer.NameLocalizationKey;
			// The offer's content amount fills the description's parameter.
			text.UpdateLayout(Offer.DescLocalizationKey, offer.Content.Amount);

			NamedSprite namedSprite = ShopSpriteRegistry.FindByName(offer.Rule.IconName);
			// If the icon name is not registered, the error is logged and the image keeps its
			// previous sprite.
			if (namedSprite != null)
			{
				image.sprite = namedSprite.Sprite;
				image.SetNativeSize();
			}
			else
			{
				Log.ErrorNullRef("GoldShop", "Offer.Rule.IconName = '" + offer.Rule.IconName + "'", this);
			}

			cost.Value = offer.Price.Value;

			button.SetListener(OnClick);
		}

		private void OnClick()
		{
			Offers.Purchase(Offer, GoldShopPanel.PurchaseEntry);
		}
	}
}
