/*
 * Holds an upgrade rule together with an integer index, both settable.
 */
using TrollsModel.Rules;

namespace Brimedor.Army
{
	public interface IUpgradeRuleContainer
	{
		UpgradeRule Rule { get; set; }

		int Index { get; set; }
	}
}
