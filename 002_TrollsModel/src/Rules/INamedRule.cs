/*
 * Contract for rules identified by a settable Name string.
 */
namespace TrollsModel.Rules
{
	public interface INamedRule
	{
		string Name { get; set; }
	}
}
