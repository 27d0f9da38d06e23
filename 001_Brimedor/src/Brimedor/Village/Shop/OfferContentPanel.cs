/*
 * One slot of a bundle offer. The three public UpdateLayout overloads, for an upgrade, a currency
 * fill-up and an extra worker, show the slot by setting the canvas group alpha to 1 or hide it
 * with 0. They then share a private UpdateLayout that sets the icon, the localized text and the
 * gem cost.
 */
namespace Brimedor.Village.Shop
{
	using System;
	using TrollsModel;
	using TrollsModel.Rules;
	using Polyglot;
	using UnityEngine;
	using UnityEngine.UI;

	[Serializable]
	public class OfferContentPanel : ContentPanel
	{
		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private Image image;

		[SerializeField]
		private LocalizedText text;

		[SerializeField]
		private GameObject textContent;

		[SerializeField]
		private IntLabel amount;

		[SerializeField]
		private GameObject amountContent;

		[SerializeField]
		private IntLabel cost;

		public CanvasGroup CanvasGroup
		{
			get
			{
				return canvasGroup;
			}
			set
			{
				canvasGroup = value;
			}
		}

		public Image Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
			}
		}

		public LocalizedText Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public IntLabel Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
			}
		}

		public IntLabel Cost
		{
			get
			{
				return cost;
			}
			set
			{
				cost = value;
			}
		}

		public void UpdateLayout(DbOfferUpgrade dbOfferUpgrade)
		{
			CanvasGroup.alpha = dbOfferUpgrade != null ? 1 : 0;
			if (dbOfferUpgrade == null)
			{
				return;
			}

			// The upgrade's byte id becomes its enum name, which is the key for looking up its
			// rule.
			string typeName = Enum.GetName(typeof(UpgradeId), dbOfferUpgrade._id);
			UpgradeRule rule = Upgrades.UpgradeRule(typeName);
			string iconName = PlayerEntityService.GetOfferIconName(rule);
			// The upgrade's localized name fills the parameter of OFFER_PLUS_ONE_X_LEVEL.
			string locKey = "OFFER_PLUS_ONE_X_LEVEL";
			// An empty icon name falls back to OfferIcon_upgrade; a missing sprite leaves the
			// image with a null sprite.
			NamedSprite namedSprite = ShopSpriteRegistry.FindByName(string.IsNullOrEmpty(iconName) ? "OfferIcon_upgrade" : iconName);
			UpdateLayout(namedSprite != null ? namedSprite.Sprite : null, dbOfferUpgrade.GemValue, locKey, Localization.Get(rule.NameLocalizationKey));
		}

		public string NameLocalizationKey(Currency currency)
		{
			switch (currency)
			{
			case Currency.Gold:
				return "OFFER_FILL_UP_GOLD";
			case Currency.Supply:
				return "OFFER_FILL_UP_SUPPLY";
			case Currency.Gems:
				return "OFFER_FILL_UP_GEMS";
			// Any currency outside Gold, Supply and Gems maps to OFFER_NOT_AVAILABLE.
			default:
				return "OFFER_NOT_AVAILABLE";
			}
		}

		public void UpdateLayout(CurrencyValue currency, int fullCost)
		{
			CanvasGroup.alpha = currency.IsValid() ? 1 : 0;
			if (!currency.IsValid())
			{
				return;
			}

			UpdateLayout(CurrencyIcon(currency.Type), fullCost, NameLocalizationKey(currency.Type), null);
		}

		private static Sprite CurrencyIcon(Currency currency)
		{
			switch (currency)
			{
			case Currency.Gold:
				return ShopSpriteRegistry.OfferIcon_gold.Sprite;
			case Currency.Supply:
				return ShopSpriteRegistry.OfferIcon_mushroom.Sprite;
			// Gems have no icon case here, so a gem fill-up gets a null sprite.
			default:
				return null;
			}
		}

		public void UpdateLayout(bool worker, int fullCost)
		{
			CanvasGroup.alpha = worker ? 1 : 0;
			if (!worker)
			{
				return;
			}

			UpdateLayout(ShopSpriteRegistry.OfferIcon_worker.Sprite, fullCost, "OFFER_PLUS_ONE_WORKER", null);
		}

		private void UpdateLayout(Sprite sprite, int fullCost, string textKey, object parameter)
		{
			Image.sprite = sprite;
			Image.SetNativeSize();

			// An empty or null key hides the text block; a null parameter sets the key directly,
			// otherwise the key is formatted with the parameter.
			textContent.SetActive(!string.IsNullOrEmpty(textKey));
			if (textContent.activeSelf)
			{
				if (parameter == null)
				{
					Text.Key = textKey;
				}
				else
				{
					Text.UpdateLayout(textKey, parameter);
				}
			}

			// The amount block is always hidden; only the gem cost label is written.
			amountContent.SetActive(false);
			Cost.Value = fullCost;
		}
	}
}
