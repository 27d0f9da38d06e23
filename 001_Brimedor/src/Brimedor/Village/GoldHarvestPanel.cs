/*
 * Harvest dialog whose content button harvests all gold, then closes through SuccessAndClose.
 */
namespace Brimedor.Village
{
	using Brimedor.Village.Shop;
	using UnityEngine;

	public class GoldHarvestPanel : MissingCurrencyPanel<GoldHarvestPanel>
	{
		protected override void OnContentButton()
		{
			OnHarvestGold();
		}
	}
}
