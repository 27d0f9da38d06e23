/*
 * Contract for rules that expose a settable offer icon name string.
 */
namespace TrollsModel.Rules
{
	public interface IOfferIconName
	{
		string OfferIconName { get; set; }
	}
}
