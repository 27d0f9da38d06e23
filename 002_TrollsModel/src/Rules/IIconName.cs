/*
 * Contract for rules that expose a settable icon name string.
 */
namespace TrollsModel.Rules
{
	public interface IIconName
	{
		string IconName { get; set; }
	}
}
