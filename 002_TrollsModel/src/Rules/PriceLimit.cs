/*
 * Protobuf pair of an integer limit and the price that goes with it.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract (SkipConstructor=true)]
	public class PriceLimit
	{
		#region Public Members

		[ProtoMember(1)]
		public int Limit;

		[ProtoMember(2)]
		public int Price;

		#endregion
	}
}
