/*
 * Describes one attack: an enabled flag, targeting, damage and attack type, trigger flags, a
 * delay, OnAttackRule hooks for hit and damage, an Fx list, categories, an instant-kill flag and a
 * death kind.
 */
using System;
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class ApplyAttackRule : ITargetingRule, ITimedRule, ITypedRule
	{
		[ProtoBuf.ProtoMember(1)]
		public bool Enabled = false;

		[ProtoBuf.ProtoMember(2)]
		public TargetingRule Targeting { get; set; }

		[ProtoBuf.ProtoMember(3)]
		public int Damage { get; set; }
		
		[ProtoBuf.ProtoMember(5)]
		public global::TrollsModel.Rules.AttackType AttackType { get; set; }

		[ProtoBuf.ProtoMember(6)]
		public bool TriggerInjured { get; set; }

		[ProtoBuf.ProtoMember(7)]
		public bool TriggerMeleeReflect { get; set; }

		[ProtoBuf.ProtoMember(9)]
		public float Delay { get; set; }

		[ProtoBuf.ProtoMember(11)]
		public OnAttackRule OnHit { get; set; }

		[ProtoBuf.ProtoMember(12)]
		public OnAttackRule OnDamage { get; set; }

		[ProtoBuf.ProtoMember(13)]
		public List<FxRule> Fx { get; set; }

		[ProtoBuf.ProtoMember(14)]
		public List<string> Categories { get; set; }

		[ProtoBuf.ProtoMember(15)]
		public bool InstaKill { get; set; }

		[ProtoBuf.ProtoMember(16)]
		public global::TrollsModel.Rules.Death Death { get; set; }

		public override string ToString()
		{
			// The text form joins damage and attack type with an underscore. For example, Damage
			// 40 gives "40_" followed by the AttackType name.
			return Damage + "_" + AttackType;
		}


		/// <summary>
		/// The value is fixed for the class, so code holding only an ITypedRule can tell this is an
		/// attack.
		/// </summary>
		public RuleType Type { get { return RuleType.ApplyAttack; } }
	}
}
