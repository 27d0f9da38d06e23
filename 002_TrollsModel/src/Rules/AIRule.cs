/*
 * Lists ability names under a rule Name, serialized with protobuf, and builds its text form
 * through ToStringUtil.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class AIRule : INamedRule
	{
		[ProtoMember(1)]
		public string Name { get; set; }

		[ProtoMember(2)]
		public List<string> Abilities = null;

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}
	}
}
