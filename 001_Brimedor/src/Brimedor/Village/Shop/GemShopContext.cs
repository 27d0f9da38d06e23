/*
 * Carries only a settable integer MinimumValue for the gem shop.
 */
using Brimedor.Village.UI;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village.Shop
{
	public class GemShopContext
	{
		public int MinimumValue { get; set; }
	}
}
