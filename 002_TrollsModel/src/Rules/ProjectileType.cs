/*
 * Projectile kinds with explicit values 0 through 4, where Default is zero.
 */
namespace TrollsModel.Rules
{
	public enum ProjectileType	
	{
		Default = 0,
		Falling = 1,
		Lobbing = 2,
		Seeking = 3,
		TriLane = 4
	}
}
