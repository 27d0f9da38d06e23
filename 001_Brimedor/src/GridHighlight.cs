/*
 * Draws a flat quad that highlights one grid row (direction X) or column (direction Y). Awake
 * stores the component in the static slot for its direction, so the last one awakened wins. Start
 * builds the quad, copies the material and its overlay color, and hides the quad. Place then sizes
 * it to the current lane and shows it, and Hide turns it off. Place relies on the material created
 * in Start.
 */
using Brimedor;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class GridHighlight : MonoBehaviour {
	public enum Direction {
		X = 0,
		Y = 1
	}

	private const string colorProp = "_OverlayColor";
	public bool FullScreen;

	private Renderer cachedRenderer;

	public Direction direction;
	private Color defaultColor;
	private Material material;

	[SerializeField]
	private Vector2 offset;

	[SerializeField]
	private float zPosition = 999f;

	public static GridHighlight InstanceX { get; set; }
	public static GridHighlight InstanceY { get; set; }

	private Renderer myRenderer {
		get {
			if (cachedRenderer == null) {
				cachedRenderer = GetComponent<Renderer>();
			}
			return cachedRenderer;
		}
	}

	public void Awake() {
		switch (direction) {
			case Direction.X:
				InstanceX = this;
				break;
			case Direction.Y:
				InstanceY = this;
				break;
		}
	}

	// Use this for initialization
	private void Start() {
		// Reading renderer.material makes a per-object material copy, which OnDestroy hands to
		// PoolService.Destroy.
		material = myRenderer.material;
		defaultColor = material.GetColor(colorProp);
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		// A unit quad centered on the origin, so localScale is the size in world units and
		// position is the center.
		mesh.vertices = new[] {
			new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(0.5f, 0.5f), new Vector3(-0.5f, 0.5f)
		};
		mesh.normals = new[] {
			new Vector3(0, 0, -1f), new Vector3(0, 0, -1f), new Vector3(0, 0, -1f), new Vector3(0, 0, -1f)
		};
		mesh.uv = new[] {
			new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1)
		};
		mesh.triangles = new[] {
			0, 2, 1, 0, 3, 2
		};
		transform.localScale = direction == Direction.X ? new Vector3(9, 1, 0) : new Vector3(1, 5, 0);
		Hide();
	}

	public void Place(float gridX, float gridY) {
		Rect gameField = Stage.Instance.GameField;
		var lane = Stage.Instance.GeneratedLevel.Lane;
		Vector2 gridPosition = Stage.Instance.GridRect.position;

		if (direction == Direction.X) {
			// Example: grid rect at y -2, lane MinRow 3 and gridY 5 give y 0; the row spans
			// ColumnCount cells across the field's center.
			transform.position = new Vector3(gameField.center.x, gridPosition.y + gridY - lane.MinRow, zPosition);
			transform.localScale = new Vector3(lane.ColumnCount, 1, 0);
		} else {
			transform.position = new Vector3(gridPosition.x + gridX - lane.MinColumn, gameField.center.y, zPosition);
			transform.localScale = new Vector3(1, lane.RowCount, 0);
		}
		myRenderer.enabled = true;
		if (Stage.HasInstance()) {
			material.SetColor(colorProp, Stage.Instance.GeneratedLevel.CrossColor);
		} else {
			material.SetColor(colorProp, defaultColor);
		}
	}

	public void Hide() {
		if (myRenderer) {
			myRenderer.enabled = false;
		} else {
			Log.WarnNullRef("GUI", "myRenderer", this);
		}
	}

	private void OnDestroy() {
		PoolService.Destroy(material);
	}
}
