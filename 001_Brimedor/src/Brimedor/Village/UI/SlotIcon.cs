/*
 * Looks up icon sprites by name in SlotSpriteRegistry, returning null when no entry matches the
 * key.
 */
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Village.UI
{
	public static class SlotIcon
	{
		public static Sprite Get(IIconName icon)
		{
			return Get(icon.IconName);
		}

		public static Sprite Get(string key)
		{
			var iconModel = SlotSpriteRegistry.FindByName(key);
			return iconModel != null ? iconModel.Sprite : null;
		}
	}
}
