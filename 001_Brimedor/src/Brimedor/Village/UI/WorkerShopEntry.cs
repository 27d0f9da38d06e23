/*
 * Shop row whose completed purchase leaves the current state and plays the spend-gems sound.
 */
namespace Brimedor.Village.UI
{
	public class WorkerShopEntry : ShopEntry
	{
		protected override void OnClick()
		{
			Offers.Purchase(Offer, WorkerBought);
		}

		private void WorkerBought()
		{
			Brimedor.StateMachine.FSMService.GoBackInStack();
			Sound.Instance.PlaySpendGems();
		}
	}
}
