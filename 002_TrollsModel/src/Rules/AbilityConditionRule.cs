/*
 * Protobuf record pairing a condition type with a once flag, a float value and a buff name.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class AbilityConditionRule
	{
		[ProtoMember(1)]
		public AbilityConditionType Type;
		
		[ProtoMember(2)]
		public Boolean Once;
		
		[ProtoMember(3)]
		public float Value;
		
		[ProtoMember(4)]
		public string BuffName;
	}
}
