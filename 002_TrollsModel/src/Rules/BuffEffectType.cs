/*
 * Buff effect kinds, thirteen in all, with AttackSpeed as the default zero value.
 */
namespace TrollsModel.Rules
{
	public enum BuffEffectType
	{
		AttackSpeed,
		MoveSpeed,
		Damage,
		Status,
		DamageOverTime,
		HealOverTime,
		DamageImmune,
		Untargetable,
		Shield,
		Vulnerable,
		CooldownReduction,
		DISABLE_BUFF,
		SelfMoving
	}
}
