/*
 * Describes a named buff: its BuffEffectRule list, status mask, RemovesBuffs names, Fx, and the
 * effects listed in OnExpired, with its text form built through ToStringUtil.
 */
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class BuffRule : INamedRule {
		[ProtoBuf.ProtoMember(1)]
		public string Name { get; set; }

		[ProtoBuf.ProtoMember(2)]
		public List<BuffEffectRule> Effects = null;

		[ProtoBuf.ProtoMember(3)]
		public StatusEffectMask Status;

		[ProtoBuf.ProtoMember(4)]
		public List<string> RemovesBuffs = null;

		[ProtoBuf.ProtoMember(5)]
		public BuffFxRule Fx = null;

		[ProtoBuf.ProtoMember(6)]
		public List<ApplyEffectRule> OnExpired = null;

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}
	}
}
