/*
 * Contract for rules that carry a readable and writable float Chance.
 */
namespace TrollsModel.Rules
{
	public interface IChanceRule
	{
		float Chance { get; set; }
	}
}
