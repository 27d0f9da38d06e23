/*
 * Push notification action in protobuf form: an action id, an upgrade type and a currency.
 */
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.Push
{
	[ProtoContract]
	public class PushActionRule
	{
		[ProtoMember(1)]
		public ActionId Id { get; set; }
		[ProtoMember(2)]
		public UpgradeType UpgradeType { get; set; }
		[ProtoMember(3)]
		public Currency Currency { get; set; }
	}
}
