/*
 * Protobuf record that holds a list of PriceLimit entries under member tag 7.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract (SkipConstructor=true)]
	public class GoldConversionRule
	{
		#region Public Members

		[ProtoMember(7)]
		public List<PriceLimit> PriceLimits;

		#endregion
	}
}
