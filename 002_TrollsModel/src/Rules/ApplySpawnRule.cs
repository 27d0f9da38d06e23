/*
 * Describes spawning a projectile or a Viking at a column and row, with a facing and a delay.
 * Valid requires at least one of the two to be set.
 */
using System.Text;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class ApplySpawnRule : ITimedRule, ITypedRule
	{
		[ProtoMember(1)]
		public bool Enabled;
		[ProtoMember(2)]
		public ProjectileRule Projectile { get; set; }
		[ProtoMember(3)]
		public SpawnVikingRule Viking { get; set; }
		[ProtoMember(4)]
		public ColumnSpawnType Column { get; set; }
		[ProtoMember(5)]
		public RowSpawnType Row { get; set; }
		[ProtoMember(6)]
		public Facing Facing { get; set; }
		[ProtoMember(7)]
		public float Delay { get; set; }

		public RuleType Type { get { return RuleType.ApplySpawn; } }


		public bool Valid { get { return Projectile != null || Viking != null; } }

		public override string ToString()
		{
			// A rule with neither part prints as "Spawn_INVALID". Otherwise each set part is
			// appended, so a rule with both gives "Spawn_<projectile>_<viking>".
			if (!Valid)
			{
				return "Spawn_INVALID";
			}

			var sb = new StringBuilder();
			sb.Append("Spawn");
			if (Projectile != null)
			{
				sb.Append("_").Append(Projectile);
			}
			if (Viking != null)
			{
				sb.Append("_").Append(Viking);
			}
			return sb.ToString();
		}
	}
}
