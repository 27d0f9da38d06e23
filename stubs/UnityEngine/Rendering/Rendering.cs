// Stand-in for Unity's engine: renderers, materials, shaders, meshes, textures and sprites (plain holders of their state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Find makes and keeps a new shader for any name it has not seen, so it never gives null
		/// here, unlike Unity, which gives null when no shader has that name.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!s_Shaders.TryGetValue(name, out Shader shader))
				s_Shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	// A material has the properties that it was given (in its asset or by a setter), kept by name.
	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		[SerializeField] Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		[SerializeField] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[SerializeField] Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		[SerializeField] Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		Material() { }
		public Material(Shader shader) { m_Shader = shader; }
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		/// <summary>
		/// A fixed single pass in this stub: SetPass accepts only pass 0. In Unity, the pass count
		/// comes from the material's shader.
		/// </summary>
		public int passCount { get { return 1; } }
		public bool SetPass(int pass) { return pass == 0; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return m_Textures.TryGetValue("_MainTex", out Texture t) ? t : null; } set { m_Textures["_MainTex"] = value; } }
		public Vector2 mainTextureOffset
		{
			get { Vector4 st = MainST; return new Vector2(st.z, st.w); }
			set { Vector4 st = MainST; m_Vectors["_MainTex_ST"] = new Vector4(st.x, st.y, value.x, value.y); }
		}
		public Vector2 mainTextureScale
		{
			get { Vector4 st = MainST; return new Vector2(st.x, st.y); }
			set { Vector4 st = MainST; m_Vectors["_MainTex_ST"] = new Vector4(value.x, value.y, st.z, st.w); }
		}
		Vector4 MainST { get { return m_Vectors.TryGetValue("_MainTex_ST", out Vector4 v) ? v : new Vector4(1f, 1f, 0f, 0f); } }

		public bool HasProperty(string name)
		{
			return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);
		}
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { return m_Colors.TryGetValue(name, out Color c) ? c : default(Color); }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool[] m_Instanced = new bool[0];

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; m_Instanced = new bool[1]; }
		}

		// Reading material(s) gives this renderer its own copies, once.
		public Material material { get { return m_Materials.Length > 0 ? Instance(0) : null; } }
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Instance(i); return (Material[])m_Materials.Clone(); }
		}

		Material Instance(int i)
		{
			if (m_Instanced.Length != m_Materials.Length)
				Array.Resize(ref m_Instanced, m_Materials.Length);
			if (!m_Instanced[i] && m_Materials[i] != null)
			{
				m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
				m_Instanced[i] = true;
			}
			return m_Materials[i];
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Copies the shared mesh as it is, with no skinning applied. Unity bakes the mesh in the
		/// renderer's current deformed pose.
		/// </summary>
		public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); else mesh.Clear(); }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		public Color32[] colors32 { get { return Array.ConvertAll(m_Colors, c => (Color32)c); } set { m_Colors = Array.ConvertAll(value, c => (Color)c); } }
		/// <summary>
		/// Stores any indices as given. Unity rejects triangles that refer to vertices out of
		/// range.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
		}

		internal void CopyFrom(Mesh other)
		{
			m_Vertices = other.m_Vertices; m_Normals = other.m_Normals; m_UV = other.m_UV; m_Colors = other.m_Colors; m_Triangles = other.m_Triangles;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] bool m_Instanced;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

		// Reading mesh gives this filter its own copy of the shared mesh, once.
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced)
				{
					var copy = new Mesh();
					if (m_Mesh != null) { copy.CopyFrom(m_Mesh); copy.name = m_Mesh.name + " Instance"; }
					m_Mesh = copy;
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}

	public class Texture : Object
	{
		[SerializeField] protected int m_Width, m_Height;

	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

		// Takes the size from a PNG or JPEG header; the pixels are not kept.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				m_Width = BigEndian(data, 16, 4);
				m_Height = BigEndian(data, 20, 4);
				return true;
			}
			if (data[0] != 0xFF || data[1] != 0xD8)
				return false;
			for (int i = 2; i + 9 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				byte marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					m_Height = BigEndian(data, i + 5, 2);
					m_Width = BigEndian(data, i + 7, 2);
					return true;
				}
				i += 2 + BigEndian(data, i + 2, 2);
			}
			return false;
		}

		static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
			return value;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public int depth { get; set; }
	}

	public sealed class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect;

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		/// <summary>
		/// Always the same as rect in this stub. In Unity, textureRect is the sprite's area within
		/// its texture and can differ from rect.
		/// </summary>
		public Rect textureRect { get { return m_Rect; } }
	}
}
