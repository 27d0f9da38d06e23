/*
 * Protobuf parameters for a lane swap ability: a mode from the nested enum, minimum and maximum
 * lane numbers and a target column.
 */
namespace TrollsModel.Rules
{
	using ProtoBuf;

	[ProtoContract(SkipConstructor = true)]
	public class AbilityParametersSwapLaneRule
	{
		public enum AbilityParametersSwapLaneMode
		{
			Default,
			LaneRange,
			EnemyLane
		}

		[ProtoMember(1)]
		public AbilityParametersSwapLaneMode Mode { get; set; }

		[ProtoMember(2)]
		public int MinLane { get; set; }

		[ProtoMember(3)]
		public int MaxLane { get; set; }

		[ProtoMember(4)]
		public int TargetColumn { get; set; }
	}
}
