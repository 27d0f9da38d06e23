/*
 * Contract for rules that expose a parameterless PostProcessRules step.
 */
namespace TrollsModel.Rules
{
	public interface IRule
	{
		void PostProcessRules();
	}
}
