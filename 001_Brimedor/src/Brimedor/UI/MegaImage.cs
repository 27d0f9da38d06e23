using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.UI
{
	/// <summary>
	/// Image that can be drawn decoloured: DeColor 0 keeps the sprite's colours, 1 makes it grey.
	/// It takes its own copy of the material so the amount does not spread to other images.
	/// </summary>
	public class MegaImage : Image
	{
		[SerializeField]
		[Range(0, 1)]
		private float deColor;

		public float DeColor
		{
			get { return deColor; }
			set
			{
				deColor = value;
				Update();
			}
		}

		public void Update()
		{
			if (m_Material == null)
			{
				material = new Material(material);
			}
			material.SetFloat("_DeColor", deColor);
		}
	}
}
