/*
 * Protobuf record for one buff effect: its type, a flat and a float bonus, per-second damage and
 * heal amounts, and a death kind.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class BuffEffectRule
	{
		[ProtoMember(1)]
		public BuffEffectType Type;
		
		[ProtoMember(2)]
		public int FlatBonus;
		
		[ProtoMember(3)]
		public float Bonus;
		
		[ProtoMember(4)]
		public int DamagePerSecond;
		
		[ProtoMember(5)]
		public int HealPerSecond;
		
		[ProtoMember(6)]
		public Death Death;
	}
}
