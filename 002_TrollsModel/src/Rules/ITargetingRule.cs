/*
 * Contract for rules that expose a read-only TargetingRule.
 */
namespace TrollsModel.Rules
{
	public interface ITargetingRule
	{
		TargetingRule Targeting { get; }
	}
}
