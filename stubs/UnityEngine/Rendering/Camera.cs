// Stand-in for Unity's engine: an orthographic Camera, with its screen, viewport and world conversions computed from its transform.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The first enabled camera tagged MainCamera; no camera renders here, so none is current.
		public static Camera main
		{
			get
			{
				foreach (var camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}
		public static Camera current { get { return null; } }

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		// Nothing is drawn here: the target texture keeps what it holds.
		public void Render() { }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / (2f * m_OrthographicSize * aspect) + 0.5f, local.y / (2f * m_OrthographicSize) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * m_OrthographicSize * aspect, (position.y - 0.5f) * 2f * m_OrthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}
	}
}
