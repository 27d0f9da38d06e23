/*
 * Bit flags for shop kinds, so a value can combine several shops, for example Gold | Supply = 0x6.
 */
using System;

namespace TrollsModel
{
	[Flags]
	public enum ShopType
	{
		None = 0x0,
		Gem = 0x1,
		Gold = 0x2,
		Supply = 0x4,
		Worker = 0x8
	}
}
