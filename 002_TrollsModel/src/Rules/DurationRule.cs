/*
 * Protobuf record for a ticked duration: a tick count, a per-tick duration, an initial delay and a
 * logic string.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class DurationRule
	{
		[ProtoMember(1)]
		public Int32 Ticks;
		
		[ProtoMember(2)]
		public float TickDuration;
		
		[ProtoMember(3)]
		public float InitialDelay;
		
		[ProtoMember(4)]
		public String Logic;
	}
}
