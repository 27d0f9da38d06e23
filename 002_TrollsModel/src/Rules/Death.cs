/*
 * Death kinds with explicit values; no member is given the value 5.
 */
namespace TrollsModel.Rules
{
	public enum Death
	{
		Regular = 0,
		None = 1,
		Freeze = 2,
		Burning = 3,
		Electrocute = 4,
		LastStand = 6,
		Splash = 7
	}
}
