using Brimedor;
using Brimedor.Village;
using Brimedor.Village.UI;
using UnityEngine;

public class GoldShopButton : AbstractButton
{
  protected override void OnClick()
  {
    // This check could be modified as method on rules or default-component when needed.
    var gold = Currencies.Get(TrollsModel.Rules.Currency.Gold);
    var maxStorage = Harvest.Instance.Storage(TrollsModel.Rules.Currency.Gold);
    // Opens the gold shop only while gold is below storage. At or over the cap, a max-resource
    // banner shows instead.
    if (gold < maxStorage)
    {
      SceneService.LoadGoldShop(this, VillageOverlay.Instance.VillageCamera);
    }
    else
    {
      SceneService.LoadBannerPopup(this, "MAX_RESOURCE_GOLD");
    }
  }
}
