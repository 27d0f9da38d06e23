/*
 * A button that loads the supply shop scene when clicked.
 */
using Brimedor;

public class SupplyShopButton : AbstractButton
{
	protected override void OnClick()
	{
		SceneService.LoadSupplyShop(this);
	}
}
