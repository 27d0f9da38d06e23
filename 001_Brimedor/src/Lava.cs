/*
 * Draws lava as one mesh of 7 by 11 quads over a 6 by 10 field, built at level start and destroyed
 * at level end. Each quad sits on the corner of four field cells, and after SetLavaTile marks a
 * cell, every quad's UVs pick one of 16 atlas tiles by which of those four cells are ground.
 */
using Brimedor;

using UnityEngine;

using Resources = UnityEngine.Resources;

public class Lava : Singleton<Lava>
{
	const int Rows = 7;
	const int Columns = 11;

	const int FieldRows = 6;
	const int FieldColumns = 10;

	/// <summary>
	/// Row-major field cells, index y * FieldColumns + x; true marks lava.
	/// </summary>
	bool[] lavaTiles;

	Vector2[] uv;

	// left bottom
	const byte LB = 1;

	// right bottom
	const byte RB = 2;

	// right top
	const byte RT = 4;

	// left top
	const byte LT = 8;

	[SerializeField] string lavaPrefabPath;

	GameObject lava;
	Mesh mesh;

	void UpdateMesh()
	{
		mesh.Clear();

		int quadsCount = Rows * Columns;
		Vector3[] vertices = new Vector3[4 * quadsCount];
		Vector3[] normals = new Vector3[4 * quadsCount];
		uv = new Vector2[4 * quadsCount];
		int[] triangles = new int[6 * quadsCount];

		int index = 0;
		int shift = 0;

		for (int y = 0; y < Rows; y++)
		{
			for (int x = 0; x < Columns; x++)
			{
				Vector3 gridPosition = new Vector3(x, -y);

				vertices[shift + 0] = gridPosition + new Vector3(0, -1);
				vertices[shift + 1] = gridPosition + new Vector3(1, -1);
				vertices[shift + 2] = gridPosition + new Vector3(1, 0);
				vertices[shift + 3] = gridPosition + new Vector3(0, 0);

				normals[shift + 0] = new Vector3(0, 0, -1);
				normals[shift + 1] = new Vector3(0, 0, -1);
				normals[shift + 2] = new Vector3(0, 0, -1);
				normals[shift + 3] = new Vector3(0, 0, -1);

				// Every quad starts on the tile GetUV(15) gives, the all-ground case, which
				// matches lavaTiles being all false.
				uv[shift + 0] = new Vector2(0.75f, 0.0f);
				uv[shift + 1] = new Vector2(1f, 0f);
				uv[shift + 2] = new Vector2(1f, 1f * 0.25f);
				uv[shift + 3] = new Vector2(0.75f, 1f * 0.25f);

				triangles[index + 0] = shift + 0;
				triangles[index + 1] = shift + 2;
				triangles[index + 2] = shift + 1;

				triangles[index + 3] = shift + 0;
				triangles[index + 4] = shift + 3;
				triangles[index + 5] = shift + 2;

				index += 6;
				shift += 4;
			}
		}

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}

	protected override void Initialize()
	{
		lavaTiles = new bool[FieldRows * FieldColumns];

		Stage.LevelStartedEvent += StageOnLevelStartedEvent;
		Stage.LevelEndedEvent += StageOnLevelEndedEvent;
	}

	void StageOnLevelEndedEvent(TrollsModel.Rules.LevelRule levelDesc, LevelEndType type)
	{
        if (lava != null)
		{
            PoolService.Destroy(mesh);
            mesh = null ;
            PoolService.Destroy(lava);
            lava = null;
        }
	}

	void StageOnLevelStartedEvent(TrollsModel.Rules.LevelRule levelDesc)
	{
		if (lava == null)
		{
			// If loading fails, lava stays null, mesh stays unset and UpdateUV returns early; the
			// next level start tries again.
			lava = Instantiate(Resources.Load(lavaPrefabPath, typeof(GameObject))) as GameObject;
            if (lava != null)
            {
                // MeshFilter.mesh gives this object its own mesh copy, which is why the level-end
                // handler destroys it along with the lava object.
                mesh = lava.GetComponent<MeshFilter>().mesh;
                UpdateMesh();
                lava.transform.position = new Vector3(-5.5f, 3.5f, ZSorter.GetLavaZ());

                lava.transform.parent = AssetHelper.GetGroup("Tiles");
            }
		}
	}

	bool IsGround(int x, int y)
	{
		if (x < 0 || x > 9 || y < 0 || y > 5)
		{
			return true;
		}

		return !lavaTiles [y * FieldColumns + x];
	}

	/// <summary>
	/// One bit per surrounding cell that is ground. With lava only at cell (0,0), quad (0,0) gets
	/// LT 8 + RT 4 + LB 1 = 13.
	/// </summary>
	byte GetCode(int x, int y)
	{
		byte code = 0;

		if (IsGround(x - 1, y - 1))
			code |= LT;
		if (IsGround(x, y - 1))
			code |= RT;
		if (IsGround(x - 1, y))
			code |= LB;
		if (IsGround(x, y))
			code |= RB;

		return code;
	}

	Vector2 GetUV(byte code)
	{
		// The 16 codes fill a 4 by 4 atlas with row 0 at the top: code 13 is column 1, row 3,
		// offset (0.25, 0).
		int column = code % 4;
		int row = code / 4;

		return new Vector2(column * 0.25f, 0.75f - row * 0.25f);
	}

	void UpdateUV()
	{
		if (mesh == null)
		{
			return;
		}

		int index = 0;

		for (int y = 0; y < Rows; y++)
		{
			for (int x = 0; x < Columns; x++)
			{
				var code = GetCode(x, y);
				var offset = GetUV(code);

				uv [index * 4 + 0] = new Vector2(offset.x, offset.y);
				uv [index * 4 + 1] = new Vector2(offset.x + 0.25f, offset.y);
				uv [index * 4 + 2] = new Vector2(offset.x + 0.25f, offset.y + 0.25f);
				uv [index * 4 + 3] = new Vector2(offset.x, offset.y + 0.25f);

				index++;
			}
		}

		mesh.uv = uv;
	}

	public void SetLavaTile(Vector2 grid, bool value)
	{
		// grid must lie inside the 10 by 6 field; its coordinates are truncated to int, and each
		// call rebuilds the UVs of all 77 quads.
		lavaTiles [(int)grid.y * FieldColumns + (int)grid.x] = value;
	    UpdateUV();
	}
}
