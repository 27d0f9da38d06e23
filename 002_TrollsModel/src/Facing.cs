/*
 * Horizontal facing direction, with Left as the default zero value.
 */
namespace TrollsModel
{
	public enum Facing
	{
		Left,
		Right
	}
}
