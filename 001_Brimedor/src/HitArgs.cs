/*
 * Carries the details of one hit: source, attacker, ability, damage, death kind, status effect and
 * flags. The full constructor turns both trigger flags on. The parameterless one leaves every
 * field at its default, so TriggerInjured and TriggerMeleeReflect are false there.
 */
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class HitArgs
{
	public IEffectSource Source;
	public AttackType AttackType;
	public int Damage;
	public Unit Attacker;
	public Ability Ability;
	public bool OneShot;
	public Death Death;
	public StatusEffectMask StatusEffect;
	public int StatusEffectTickCount;
	public bool IgnoreItem;

	public HitArgs() {
	}

	public HitArgs(AttackType attackType, bool isOneShot, int damage, Death death, Unit unit, Ability ability)
	{
		AttackType = attackType;
		OneShot = isOneShot;
		Damage = damage;
		Death = death;
		Attacker = unit;
		Ability = ability;

		StatusEffect = 0;
		StatusEffectTickCount = 0;
		IgnoreItem = false;
		TriggerInjured = true;
		TriggerMeleeReflect = true;
	}

	public bool TriggerMeleeReflect { get; set; }

	public bool TriggerInjured { get; set; }

	public ApplyAttackRule AttackRule { get; set; }

	/// <summary>
	/// OnHit and OnDamage are null while no AttackRule is set.
	/// </summary>
	public OnAttackRule OnHit {
		get { return AttackRule != null ? AttackRule.OnHit : null; }
	}

	public OnAttackRule OnDamage {
		get { return AttackRule != null ? AttackRule.OnDamage : null; }
	}

	public override string ToString()
	{
		return "HitArgs: (Attacker: " + Attacker + ", Ability: " + Ability + ")";
	}
}
