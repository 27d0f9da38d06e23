/*
 * UI Graphic that renders no geometry but accepts raycasts while active in the hierarchy, giving
 * an invisible hit area.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
	[AddComponentMenu("UI/Empty Graphic", 13)]
	public class EmptyGraphic : Graphic
	{
		public override bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return gameObject.activeInHierarchy;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
		    vh.Clear();
		}
	}
}
