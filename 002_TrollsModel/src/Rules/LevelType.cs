/*
 * Level categories. Campaign, not None, is the default zero value.
 */
namespace TrollsModel.Rules
{
	public enum LevelType
	{
		Campaign,
		None,
		League,
		Scenario,
		Elite
	}
}
