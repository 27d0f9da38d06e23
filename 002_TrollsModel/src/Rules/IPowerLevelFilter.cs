/*
 * Contract for objects that carry a settable integer power level.
 */
namespace TrollsModel.Rules
{
	public interface IPowerLevelFilter
	{
		int PowerLevel {get; set;}
	}
}
