/*
 * Shop status: still loading, holding offers, or loaded with no offers.
 */
namespace Brimedor.Village.Shop
{
	public enum ShopState
	{
		Loading,
		HasOffers,
		NoOffers
	}
}
