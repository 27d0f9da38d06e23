/*
 * Contract for objects ordered by a settable integer sort order.
 */
namespace TrollsModel.Rules
{
	public interface ISortOrder
	{
		int SortOrder {get; set;}
	}
}
