/*
 * Maps a PowerLevel filter value to an enemy power level and a boss power level.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class EnemyPowerLevelRule : IPowerLevelFilter
	{
		[ProtoMember(1)]
		public int PowerLevel { get; set; }

		[ProtoMember(2)]
		public int EnemyPowerLevel;

		[ProtoMember(3)]
		public int BossPowerLevel;
	}
}
