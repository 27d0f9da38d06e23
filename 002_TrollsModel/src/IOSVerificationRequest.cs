/*
 * iOS purchase verification request as a protobuf message: version, player id, product id and the
 * raw receipt. ToString includes the full raw receipt, so logs of it carry the receipt.
 */
namespace TrollsModel
{
	using System;
	using System.Text;
	using ProtoBuf;

	[ProtoContract(SkipConstructor = true)]
	public class IOSVerificationRequest
	{
		[ProtoMember(1)]
		public  int Version;
		[ProtoMember(2)]
		public  string PlayerId;
		[ProtoMember(3)]
		public  string ProductId;
		[ProtoMember(4)]
		public  string RawReceipt;

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("{Version=").Append(Version).Append(", PlayerId=").Append(PlayerId).Append(", ProductId=").Append(ProductId).
				Append(", RawReceipt=").Append(RawReceipt).Append("}");
			return s.ToString();
		}
	}
}
