/*
 * Serializable achievement progress record: a name, a completion percentage and a state from the
 * nested enum; ToString prints the percentage with three decimals, so 12.5 becomes 12.500%.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor = true)]
	public class AchievementData
	{
		public enum AchievementState
		{
			Available,
			InProgress,
			Achieved,
			Viewed
		}

		[ProtoMember(1)]
		public string Name;
		[ProtoMember(5)]
		public float PercentComplete;
		[ProtoMember(6)]
		public AchievementState State;

		public override string ToString()
		{
			return String.Format("{0} {1:0.000}% {2}", Name, PercentComplete, State);
		}
	}
}
