/*
 * Protobuf result of a verification: a validity flag plus a message.
 */
using System;
using System.Text;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor = true)]
	public class VerificationResponse
	{
		[ProtoMember(1)]
		public Boolean IsValid;
		
		[ProtoMember(2)]
		public String Message;

		#region Overridden
		
		/// <summary>
		/// Produces "{IsValid=True, Message=...}". A null Message appends nothing, giving
		/// "Message=}".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{IsValid=").Append(IsValid).Append(", Message=").Append(Message).Append("}");
			return sb.ToString();
		}
		
		#endregion		
	}
}
