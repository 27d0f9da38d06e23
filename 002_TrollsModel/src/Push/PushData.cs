/*
 * Push payload: its type, its source and an upgrade name.
 */
using ProtoBuf;

namespace TrollsModel.Push
{
	[ProtoContract]
	public class PushData
	{
		[ProtoMember(1)]
		public PushType Type;
		[ProtoMember(2)]
		public PushSource Source;
		[ProtoMember(3)]
		public string UpgradeName;
	}
}
