/*
 * Attack styles with explicit integer values 0 through 3, where Melee is zero.
 */
namespace TrollsModel.Rules
{
	public enum AttackType
	{
		Melee = 0,
		Ranged = 1,
		Reactive = 2,
		ContinuousMelee = 3
	}
}
