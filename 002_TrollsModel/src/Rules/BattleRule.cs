/*
 * Holds battle-wide tuning values such as resurrection factor, mojo per tick, sell factors,
 * warning distance and generic ability tags.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class BattleRule
	{
		[ProtoMember(1)]
		public float ResurrectionFactor;

		[ProtoMember(2)]
		public List<string> GenericAbilityTags = null;

		[ProtoMember(3)]
		public float VikingWarningDistance;

		/// <summary>
		/// Fields are identified by wire tag, not declaration order, so tag 5 appearing before tag
		/// 4 changes nothing.
		/// </summary>
		[ProtoMember(5)]
		public int MojoPerTick { get; set; }

		[ProtoMember(4)]
		public string SellAvailableAfterStage = null;
		
		[ProtoMember(6)]
		public float MojoSellFactor { get; set; }
		
		[ProtoMember(7)]
		public float CooldownSellFactor { get; set; }
	}
}
