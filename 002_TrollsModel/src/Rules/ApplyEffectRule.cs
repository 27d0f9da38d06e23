/*
 * Groups the buffs, attacks, heals, spawns and knockbacks of one effect with its duration,
 * targeting, Fx list, AI name, chance and death override. ToString lists each non-empty group
 * through AppendCollection.
 */
using System.Collections.Generic;
using System.Text;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class ApplyEffectRule : IChanceRule, ITargetingRule {
		[ProtoBuf.ProtoMember(1)]
		public bool Enabled = false;
		
		[ProtoBuf.ProtoMember(2)]
		public List<ApplyBuffRule> Buffs;
		
		[ProtoBuf.ProtoMember(3)]
		public List<ApplyAttackRule> Attacks;
		
		[ProtoBuf.ProtoMember(4)]
		public List<ApplyHealRule> Heals;
		
		[ProtoBuf.ProtoMember(5)]
		public List<ApplySpawnRule> Spawns;

		[ProtoBuf.ProtoMember(6)]
		public List<ApplyKnockbackRule> Knockbacks;

		[ProtoBuf.ProtoMember(8)]
		public DurationRule Duration;

		[ProtoBuf.ProtoMember(9)]
		public TargetingRule Targeting { get; set; }

		[ProtoBuf.ProtoMember(10)]
		public List<FxRule> Fx { get; set; }

		[ProtoBuf.ProtoMember(11)]
		public string AI { get; set; }

		[ProtoBuf.ProtoMember(12)]
		public float Chance { get; set; }
		
		[ProtoBuf.ProtoMember(14)]
		public global::TrollsModel.Rules.Death OverrideDeath {get;set;}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{");
			AppendCollection(sb, "Attacks", Attacks);
			AppendCollection(sb, "Buffs", Buffs);
			AppendCollection(sb, "Heals", Heals);
			AppendCollection(sb, "Knockbacks", Knockbacks);
			AppendCollection(sb, "Spawns", Spawns);
			// A newline follows the death entry, so when OverrideDeath is not None the closing
			// brace lands on the next line.
			if (OverrideDeath != Death.None)
			{
				sb.Append("Death=").AppendLine(OverrideDeath.ToString());
			}
			sb.Append("}");
			return sb.ToString();
		}

		private static void AppendCollection<T>(StringBuilder sb, string title, ICollection<T> list) where T : class
		{
			// Null and empty lists add nothing. This also keeps the trim of the trailing separator
			// below from cutting into earlier text.
			if (list == null || list.Count <= 0)
			{
				return;
			}

			sb.Append(title).Append("=[");
			foreach (var value in list)
			{
				sb.Append(value).Append(", ");
			}
			// Drops the last ", ". For example, two attacks 40_A and 10_B yield "Attacks=[40_A,
			// 10_B] ".
			sb.Length = sb.Length - 2;
			sb.Append("] ");
		}
	}
}
