/*
 * Base for singleton debug overlays that draw one colored quad over a rectangle supplied by a
 * subclass. Subclasses provide the rectangle and read and write the visibility flag. Start waits
 * until DebugSettings exists and applies the flag. Update then polls it each frame: the content
 * object is activated or deactivated, the mesh is cleared when hidden, and the quad is rebuilt
 * from GetRect when shown.
 */
using System.Collections;
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;

public abstract class DebugRect<T> : Singleton<T> where T : class
{
	[SerializeField] private GameObject content;

	[SerializeField] private MeshFilter filter;

	[SerializeField] private MeshRenderer meshRenderer;

	[SerializeField] private Color32 color;

	protected abstract bool GetShow();

	protected abstract void SetShow(bool value);

	private bool Show
	{
		get { return GetShow(); }
		set
		{
			SetShow(value);
			UpdateContent(value);
		}
	}

	/// <summary>
	/// Clearing before deactivating means a later show starts from an empty mesh until the next
	/// draw.
	/// </summary>
	private void UpdateContent(bool value)
	{
		if (!value) {
			filter.mesh.Clear();
		}
		content.SetActive(value);
	}

	[UsedImplicitly]
	public IEnumerator Start()
	{
		while (!Singleton<DebugSettings>.HasInstance()) {
			yield return null;
		}
		UpdateContent(Show);
	}

	[Conditional("DEBUG")]
	[UsedImplicitly]
	public void Update()
	{
		var show = Show;
		UpdateContent(show);

		if (!show) {
			return;
		}
		DrawRect(GetRect());
	}

	protected abstract Rect GetRect();

	private void DrawRect(Rect rect)
	{
		var mesh = filter.mesh;
		// The quad is rebuilt every frame, so a changed rectangle shows up on the next frame.
		mesh.Clear();

		const int tileAmount = 1;
		var vertices = new Vector3[4 * tileAmount];
		var colors = new Color32[4 * tileAmount];
		var normals = new Vector3[4 * tileAmount];
		var uv = new Vector2[4*tileAmount];
		var triangles = new int[6 * tileAmount];
		int nr = 0;
		var pos = Vector2.zero;

		// Corners go bottom-left, bottom-right, top-right, top-left straight from the rectangle's
		// bounds, since pos stays zero.
		vertices[4 * nr] = pos + new Vector2(rect.xMin, rect.yMin);
		vertices[4 * nr + 1] = pos + new Vector2(rect.xMax, rect.yMin);
		vertices[4 * nr + 2] = pos + new Vector2(rect.xMax, rect.yMax);
		vertices[4 * nr + 3] = pos + new Vector2(rect.xMin, rect.yMax);

		colors[4 * nr] = color;
		colors[4 * nr + 1] = color;
		colors[4 * nr + 2] = color;
		colors[4 * nr + 3] = color;

		normals[4 * nr] = new Vector3(0, 0, -1);
		normals[4 * nr + 1] = new Vector3(0, 0, -1);
		normals[4 * nr + 2] = new Vector3(0, 0, -1);
		normals[4 * nr + 3] = new Vector3(0, 0, -1);

		uv[4 * nr] = new Vector2(0, 0);
		uv[4 * nr + 1] = new Vector2(1, 0);
		uv[4 * nr + 2] = new Vector2(1, 1);
		uv[4 * nr + 3] = new Vector2(0, 1);

		triangles[6 * nr] = 4 * nr;
		triangles[6 * nr + 1] = 4 * nr + 2;
		triangles[6 * nr + 2] = 4 * nr + 1;
		triangles[6 * nr + 3] = 4 * nr;
		triangles[6 * nr + 4] = 4 * nr + 3;
		triangles[6 * nr + 5] = 4 * nr + 2;

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		// Every vertex gets the same serialized color, so the quad is drawn as one flat color.
		mesh.colors32 = colors;
	}
}
