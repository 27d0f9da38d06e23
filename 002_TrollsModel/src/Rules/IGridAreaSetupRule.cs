/*
 * Contract for a count plus two coordinate pairs, X0,Y0 and X1,Y1.
 */
namespace TrollsModel.Rules
{
	public interface IGridAreaSetupRule
	{
		int Count { get; set; }
		int X0 { get; set; }
		int Y0 { get; set; }
		int X1 { get; set; }
		int Y1 { get; set; }
	}
}
