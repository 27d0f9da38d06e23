/*
 * Builds a checkerboard mesh once at start, placing one unit quad on every other cell of a Rows by
 * Columns grid, each centered on its integer cell position.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class DebugGrid : MonoBehaviour
{
	public int Rows = 6;
	public int Columns = 10;

	private void Start()
	{
		var mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		var grids = Rows * Columns;
		// Half the cells rounded up, e.g. 6 by 10 gives 30 tiles and 3 by 3 gives 9 cells and 5
		// tiles, which matches the quads the loops emit.
		var tileAmount = grids / 2 + grids % 2;
		var vertices = new Vector3[4 * tileAmount];
		var normals = new Vector3[4 * tileAmount];
		var uv = new Vector2[4 * tileAmount];
		var triangles = new int[6 * tileAmount];
		var nr = 0;
		for (var i = 0; i < Rows; i++) {
			// The column is j plus the row's parity, so odd rows start one cell in and the pattern
			// alternates like a checkerboard.
			for (var j = 0; j + i % 2 < Columns; j += 2) {
				var pos = new Vector3(j + i % 2, i);

				vertices[4 * nr] = pos + new Vector3(-0.5f, -0.5f);
				vertices[4 * nr + 1] = pos + new Vector3(0.5f, -0.5f);
				vertices[4 * nr + 2] = pos + new Vector3(0.5f, 0.5f);
				vertices[4 * nr + 3] = pos + new Vector3(-0.5f, 0.5f);

				normals[4 * nr] = new Vector3(0, 0, -1);
				normals[4 * nr + 1] = new Vector3(0, 0, -1);
				normals[4 * nr + 2] = new Vector3(0, 0, -1);
				normals[4 * nr + 3] = new Vector3(0, 0, -1);

				uv[4 * nr] = new Vector2(0, 0);
				uv[4 * nr + 1] = new Vector2(1, 0);
				uv[4 * nr + 2] = new Vector2(1, 1);
				uv[4 * nr + 3] = new Vector2(0, 1);

				// Vertex order 0,2,1 and 0,3,2 winds clockwise as seen from negative z, the side
				// the normals face.
				triangles[6 * nr] = 4 * nr;
				triangles[6 * nr + 1] = 4 * nr + 2;
				triangles[6 * nr + 2] = 4 * nr + 1;
				triangles[6 * nr + 3] = 4 * nr;
				triangles[6 * nr + 4] = 4 * nr + 3;
				triangles[6 * nr + 5] = 4 * nr + 2;
				nr++;
			}
		}
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}
}
