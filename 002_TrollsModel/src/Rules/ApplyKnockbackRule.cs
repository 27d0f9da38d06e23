/*
 * Describes a knockback on targets by distance, height and duration, with a chance, a delay and a
 * short text form.
 */
using System.Text;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class ApplyKnockbackRule : IChanceRule, ITargetingRule, ITimedRule, ITypedRule
	{
		[ProtoMember(1)]
		public bool Enabled;

		[ProtoMember(2)]
		public TargetingRule Targeting { get; set; }

		[ProtoMember(3)]
		public float Distance;

		[ProtoMember(4)]
		public float Chance { get; set; }
		[ProtoMember(5)]
		public float Height;
		[ProtoMember(6)]
		public float Duration;

		[ProtoMember(7)]
		public float Delay { get; set; }

		public RuleType Type { get { return RuleType.ApplyKnockback; } }
		
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("Knockback_").Append(Distance).Append("_").Append(Duration);
			// Any Chance below 1, including 0, adds a percentage. For example, Distance 2,
			// Duration 0.5 and Chance 0.25 give "Knockback_2_0.5(25%)".
			if (Chance < 1f)
			{
				sb.Append("(").Append(Chance * 100).Append("%)");
			}
			return sb.ToString();
		}
	}
}
