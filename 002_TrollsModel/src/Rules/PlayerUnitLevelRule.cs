/*
 * Protobuf record for one player unit level: an active ability name, an unsellable flag, and mojo
 * and gold per-second rates.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class PlayerUnitLevelRule
	{
		[ProtoMember(1)]
		public String ActiveAbility;
		
		[ProtoMember(5)]
		public Boolean Unsellable;
		
		[ProtoMember(6)]
		public Single MojoPerSecond;

		[ProtoMember(7)]
		public Single GoldPerSecond;
	}
}
