/*
 * A typed rule that also exposes a read-only float Delay.
 */
namespace TrollsModel.Rules
{
	public interface ITimedRule : ITypedRule
	{
		float Delay { get; }
	}
}
