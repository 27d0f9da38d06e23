using UnityEngine;

namespace Brimedor
{
	/// <summary>
	/// Renders a camera into a small texture and blurs it, for the background of a dialog.
	/// </summary>
	public class DownscaleAndBlur : Singleton<DownscaleAndBlur>
	{
		[SerializeField]
		private Material blurMaterial;

		/// <summary>
		/// The camera draws everything but the given layer (the dialogs themselves) into a
		/// width x height texture; a new texture each time, so an open dialog keeps its own.
		/// </summary>
		public RenderTexture CaptureAndBlur(Camera source, int width, int height, string excludedLayer)
		{
			RenderTexture capture = new RenderTexture(width, height, 16);
			RenderTexture blurred = new RenderTexture(width, height, 0);

			int cullingMask = source.cullingMask;
			RenderTexture target = source.targetTexture;
			source.cullingMask = cullingMask & ~LayerMask.GetMask(excludedLayer);
			source.targetTexture = capture;
			source.Render();
			source.targetTexture = target;
			source.cullingMask = cullingMask;

			Graphics.Blit(capture, blurred, blurMaterial);
			Destroy(capture);
			return blurred;
		}
	}
}
