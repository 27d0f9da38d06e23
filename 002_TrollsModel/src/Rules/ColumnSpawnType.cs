/*
 * Column spawn placement: default, or off screen to the left or right.
 */
namespace TrollsModel.Rules
{
	public enum ColumnSpawnType
	{
		Default,
		OffScreenLeft,
		OffScreenRight
	}
}
