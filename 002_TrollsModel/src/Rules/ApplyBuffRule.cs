/*
 * Describes a named buff with targeting, chance, duration, a Remove flag, amount, delay, a flat
 * shield bonus and an optional BuffConditionRule.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class ApplyBuffRule : IChanceRule, ITargetingRule, ITimedRule, ITypedRule
	{
		[ProtoMember(1)]
		public bool Enabled;

		[ProtoMember(2)]
		public TargetingRule Targeting { get; set; }

		[ProtoMember(3)]
		public string Buff { get; set; }

		[ProtoMember(4)]
		public float Chance { get; set; }
		[ProtoMember(5)]
		public float Duration { get; set; }
		[ProtoMember(6)]
		public bool Remove { get; set; }

		[ProtoMember(7)]
		public int Amount { get; set; }

		[ProtoMember(8)]
		public float Delay { get; set; }

		[ProtoMember(10)]
		public int FlatShieldBonus { get; set; }

		[ProtoMember(11)]
		public BuffConditionRule BuffCondition { get; set; }

		public RuleType Type { get { return RuleType.ApplyBuff; } }
		
		public override string ToString()
		{
			// The text form is only the buff name, so it is null when Buff is unset.
			return Buff;
		}
	}
}
