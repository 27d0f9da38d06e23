/*
 * Google Play purchase verification request sent as a protobuf message: player and product ids,
 * the receipt data and its signature.
 */
namespace TrollsModel
{
	using System;
	using System.Text;
	using ProtoBuf;

	[ProtoContract(SkipConstructor = true)]
	public class GooglePlayVerificationRequest
	{
		[ProtoMember(1)]
		public  int Version;
		[ProtoMember(2)]
		public  string PlayerId;
		[ProtoMember(3)]
		public  string ProductId;
		[ProtoMember(4)]
		public  string ReceiptData;
		[ProtoMember(5)]
		public  string ReceiptSignature;

		/// <summary>
		/// Writes the receipt data and signature verbatim, so anything that logs this string
		/// records them.
		/// </summary>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("{Version=").Append(Version).Append(", PlayerId=").Append(PlayerId).Append(", ProductId=").Append(ProductId).
				Append(", ReceiptData=").Append(ReceiptData).Append(", ReceiptSignature=").Append(ReceiptSignature).Append("}");
			return s.ToString();
		}
	}
}
