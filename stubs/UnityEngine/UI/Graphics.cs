// Stand-in for Unity's engine: UnityEngine.UI graphics (Graphic, Image, RawImage, Text, effects, canvas groups).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> m_Positions = new List<Vector3>();
		readonly List<Color32> m_Colors = new List<Color32>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear() { m_Positions.Clear(); m_Colors.Clear(); m_Indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color) { m_Positions.Add(position); m_Colors.Add(color); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		Color m_FadeColor = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
			set { m_Material = value; }
		}
		/// <summary>
		/// Null in this stub, where Unity's Graphic gives a white texture.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// The fade tints the canvas renderer, not the colour, as in Unity; there is no tween to run here.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			m_FadeColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, m_FadeColor.a);
		}

		/// <summary>
		/// The point and camera are ignored; Unity also asks raycast filters, such as canvas
		/// groups, on itself and its parents.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color);
			vh.AddVert(new Vector3(r.xMin, r.yMax), color);
			vh.AddVert(new Vector3(r.xMax, r.yMax), color);
			vh.AddVert(new Vector3(r.xMax, r.yMin), color);
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

		public void SetNativeSize()
		{
			if (m_Sprite == null)
				return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			// Takes the sprite's pixel size as is, where Unity divides it by the image's
			// pixelsPerUnit.
			rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
		public override Texture mainTexture { get { return m_Texture; } }
	}

	public class Text : Graphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}

	/// <summary>
	/// Only holds the colour and distance; Unity's Shadow and Outline add offset copies of the
	/// mesh.
	/// </summary>
	public class Shadow : UIBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
	}

	public class Outline : Shadow { }

	public class Mask : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		/// <summary>
		/// Nothing is scaled from this resolution; Unity's CanvasScaler sets the canvas scale from
		/// the screen.
		/// </summary>
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
	}
}

namespace UnityEngine
{
	public class Font : Object { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}
}
