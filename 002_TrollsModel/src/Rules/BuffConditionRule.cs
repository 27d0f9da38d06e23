/*
 * Pairs a BuffConditionType with a list of buff names; the list defaults to null.
 */
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class BuffConditionRule  {
		[ProtoBuf.ProtoMember(1)]
		public BuffConditionType Type { get; set; }

		[ProtoBuf.ProtoMember(2)]
		public List<string> Buffs = null;


	}
}
