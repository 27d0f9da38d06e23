// Stand-in for Unity's engine: layer names and masks (Unity's built-in layers; UI is layer 5).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public static class Graphics
	{
		// Nothing is drawn here: the destination keeps what it holds.
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
