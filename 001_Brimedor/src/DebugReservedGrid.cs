/*
 * Shows reserved grid cells as a debug overlay, drawing one colored 0.9 by 0.9 quad centered on
 * each key of the stage registry's ReservedGrids. Show mirrors the ReservedTiles debug setting:
 * Start applies it once DebugSettings exists, and Update re-syncs it whenever the setting differs.
 * When hidden, the content is deactivated and the mesh cleared. When shown, the mesh is rebuilt
 * from scratch every frame.
 */
using System;
using System.Collections;
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;

public class DebugReservedGrid : Singleton<DebugReservedGrid>
{
	[SerializeField] private GameObject content;

	[SerializeField] private MeshFilter filter;

	[SerializeField] private MeshRenderer meshRenderer;

	[SerializeField] private Color32 color;


	/// <summary>
	/// Not saved by Unity, so it starts false on each run until Start copies the setting.
	/// </summary>
	[NonSerialized] private bool show;

	private bool Show
	{
		get { return show; }
		set
		{
			show = value;
			if (!value) {
				filter.mesh.Clear();
			}
			content.SetActive(value);
		}
	}

	[UsedImplicitly]
	public IEnumerator Start()
	{
		while (!Singleton<DebugSettings>.HasInstance()) {
			yield return null;
		}
		Show = Singleton<DebugSettings>.Instance.ReservedTiles;
	}

    private class Entry
    {
        public Entry(IEffectSource source, Rect bounds, UnitSide side, float timeLeft)
        {
            Source = source;
            Bounds = bounds;
            TimeLeft = timeLeft;
        }

        public Rect Bounds { get; set; }
        public float TimeLeft { get; set; }
        public IEffectSource Source { get; set; }
    }

    [UsedImplicitly, Conditional("DEBUG")]
	private void Update()
	{
		// Assigning only on a difference avoids calling SetActive and clearing the mesh every
		// frame.
		if (Show != Singleton<DebugSettings>.Instance.ReservedTiles) {
			Show = Singleton<DebugSettings>.Instance.ReservedTiles;
		}
		if (!Show) {
			return;
		}

		var mesh = filter.mesh;
		mesh.Clear();

		var grids = PausableSingleton<Stage>.Instance.Registry.ReservedGrids.Keys;
		// Arrays are sized from the key count, so with no reserved cells the mesh is left empty.
		var count = grids.Count;
		var vertices = new Vector3[4 * count];
		var colors = new Color32[4 * count];
		var normals = new Vector3[4 * count];
		var uv = new Vector2[4*count];
		var triangles = new int[6 * count];
		int nr = 0;

		// nr counts the cells written so far and indexes the four-vertex and six-index blocks of
		// each quad.
		foreach (var grid in grids) {
			var pos = grid;

			// Half-size 0.45 leaves a 0.1 gap between neighbouring cells, e.g. key (3,2) spans
			// (2.55,1.55) to (3.45,2.45).
			vertices[4 * nr] = pos + new Vector2(-0.45f, -0.45f);
			vertices[4 * nr + 1] = pos + new Vector2(0.45f, -0.45f);
			vertices[4 * nr + 2] = pos + new Vector2(0.45f, 0.45f);
			vertices[4 * nr + 3] = pos + new Vector2(-0.45f, 0.45f);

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
			nr++;
		}

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors32 = colors;
	}

}
