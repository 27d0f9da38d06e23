/*
 * Pairs a PowerLevel filter value with a Count, serialized with protobuf.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class EnemyDistributionRule : IPowerLevelFilter
	{
		[ProtoMember(1)]
		public int PowerLevel { get; set; }
		[ProtoMember(3)]
		public int Count;
	}
}
