/*
 * Fills one gem shop entry from an offer and wires its button to buy that offer, playing the gem
 * purchase sound. The two layout methods differ only in which text gets a number: the special
 * layout puts the daily gem amount in the description, and the normal one puts the currency value
 * in the title. Both then share UpdateData for the icon, the price text and the flavor labels.
 */
using Brimedor.Village.Shop;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
	public class GemShopEntry : BehaviourExt
	{
		[SerializeField] private LocalizedText title;
		[SerializeField] private LocalizedText text;
		[SerializeField] private Image image;
		[SerializeField] private ButtonContent button;
		[SerializeField] private Text cost;
		[SerializeField] private TextContent leftFlavor;
		[SerializeField] private TextContent rightFlavor;
		[SerializeField] private GameObject rightFlavorBackground;

		public Offer Offer { get; set; }

		public void UpdateSpecialLayout(Offer offer)
		{
			Offer = offer;

			title.Key = Offer.NameLocalizationKey;
			text.UpdateLayout(Offer.DescLocalizationKey, offer.Content.DailyGemsAmount);
			UpdateData(offer);
		}

		public void UpdateLayout(Offer offer)
		{
			Offer = offer;

			title.UpdateLayout(Offer.NameLocalizationKey, offer.Content.CurrencyValue.Value);
			text.Key = Offer.DescLocalizationKey;
			UpdateData(offer);
		}

		private void UpdateData(Offer offer) {
			var namedSprite = ShopSpriteRegistry.FindByName(offer.Rule.IconName);
			if (namedSprite != null)
			{
				image.sprite = namedSprite.Sprite;
				image.SetNativeSize();
			}
			else
			{
				// A missing icon only logs, and whatever sprite the image already had stays shown.
				Log.ErrorNullRef("GemShop", "Offer.Rule.IconName = '" + offer.Rule.IconName + "'", this);
			}

			cost.text = offer.RealMoneyPrice;
			UpdateFlavor(offer.Rule.LeftFlavorKey, leftFlavor, null);
			UpdateFlavor(offer.Rule.RightFlavorKey, rightFlavor, rightFlavorBackground);

			button.SetListener(OnClick);
		}

		private void UpdateFlavor(string textKey, TextContent content, GameObject background) {

			// A null or empty key hides the label and its background; the left label is passed no
			// background.
			var flavorActive = !string.IsNullOrEmpty(textKey);
			content.SetActive(flavorActive);
			if (flavorActive) {
				content.Key = textKey;
			}
			if (background != null) {
				background.SetActive(flavorActive);
			}
		}

		private void OnClick()
		{
			Offers.Purchase(Offer, Sound.Instance.PlayGemPurchase);
		}
	}
}
