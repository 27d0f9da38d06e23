/*
 * Promo code result as a protobuf message: a gold amount, a premium flag and lists of granted
 * card, stage and shop item names. The contract has no SkipConstructor, so the list initializers
 * run before deserialization and the lists are non-null even when none are sent.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract]
	public class PromoCodeResponse
	{
		[ProtoMember(1)]
		public int Gold;
		[ProtoMember(2)]
		public List<string> Cards = new List<string>();
		[ProtoMember(3)]
		public List<string> Stages = new List<string>();
		[ProtoMember(4)]
		public List<string> ShopItems = new List<string>();
		[ProtoMember(5)]
		public bool Premium;

		/// <summary>
		/// Enumerates the lists directly and relies on them being non-null.
		/// </summary>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("{Gold=").Append(Gold);
			s.Append("IsPremium=").Append(Premium);
			s.Append("  Cards=[");
			foreach (string card in Cards)
			{
				s.Append(card).Append(" ");
			}
			s.Length--;
			s.AppendLine("]");
			s.Append("  Stages=[");
			foreach (string stage in Stages)
			{
				s.Append(stage).Append(" ");
			}
			s.Length--;
			s.AppendLine("]");
			s.Append("  ShopItems=[");
			foreach (string item in ShopItems)
			{
				s.Append(item).Append(" ");
			}
			s.Length--;
			s.AppendLine("]");
			s.Append("}");
			return s.ToString();
		}
	}
}
