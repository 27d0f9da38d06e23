/*
 * Missing-gold dialog that prices the missing gold in gems. The content button either succeeds at
 * once when the player already holds enough gems, or opens the gem shop for the shortfall.
 */
namespace Brimedor.Village
{
	using Brimedor.StateMachine;
	using Shop;
	using TrollsModel;
	using TrollsModel.Rules;
	using UnityEngine;

	public class GoldOfferPanel : MissingCurrencyPanel<GoldOfferPanel>
	{
		protected override void OnContentButton()
		{
			OnPurchaseGold();
		}

		private void OnPurchaseGold()
		{
			Sound.Instance.PlayClick();

			CurrencyValue currencyValue = Context.CurrencyValue;
			int neededGems = GemCost.GoldToGems(currencyValue.Value);
			int currentGems = Currencies.Get(Currency.Gems);
			if (currentGems >= neededGems)
			{
				SuccessAndClose();
				return;
			}

			// Shortfall example: needing 50 gems while holding 30 passes 20 to the gem shop.
			var gemsToBuy = neededGems - currentGems;
			SceneService.LoadGemShop(this, gemsToBuy);
		}

		protected override void UpdateLayout(MissingCurrencyContext context)
		{
			CurrencyValue currencyValue = context.CurrencyValue;

			// The cost shown uses the same gold-to-gem conversion as the purchase check, so the
			// displayed price matches what OnPurchaseGold compares against.
			var costValue = new CurrencyValue(Currency.Gems, GemCost.GoldToGems(currencyValue.Value));
			UpdateContent(currencyValue, costValue);
		}
	}
}
