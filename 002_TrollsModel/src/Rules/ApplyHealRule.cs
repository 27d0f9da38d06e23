/*
 * Describes a heal of a fixed amount on targets after a delay, reported to ITypedRule users as
 * RuleType.ApplyHeal.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class ApplyHealRule : ITargetingRule, ITimedRule, ITypedRule
	{
		[ProtoMember(1)]
		public bool Enabled;
		[ProtoMember(2)]
		public TargetingRule Targeting { get; set; }
		[ProtoMember(3)]
		public int Heal { get; set; }
		[ProtoMember(4)]
		public float Delay { get; set; }

		public RuleType Type { get { return RuleType.ApplyHeal; } }
		
		public override string ToString()
		{
			// Example: Heal 25 gives "Heal_25".
			return "Heal_" + Heal;
		}
	}
}
