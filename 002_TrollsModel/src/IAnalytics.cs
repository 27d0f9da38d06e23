/*
 * Contract for types that expose a read-only integer AnalyticsId.
 */
namespace TrollsModel
{
	public interface IAnalytics
	{
		int AnalyticsId { get; }
	}
}
