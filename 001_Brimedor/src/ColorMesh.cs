using UnityEngine;

/// <summary>
/// Adds colors to a mesh.
/// Will use the SkinnedMeshRenderer if it exists
/// Or the MeshFilter if it doesn't.
/// </summary>
public class ColorMesh : MonoBehaviour
{
	public void Start()
	{
		Mesh mesh = null;
		var skinnedRenderer = GetComponent<SkinnedMeshRenderer>();
		if (skinnedRenderer != null) {
			mesh = new Mesh();
			skinnedRenderer.BakeMesh(mesh);
		}
		else {
			// Without a skinned renderer this writes colours into the shared mesh, affecting every
			// user of that asset.
			mesh = GetComponent<MeshFilter>().sharedMesh;
		}

		// Lerp from white to black.
		var colors = new Color[mesh.vertexCount];
		for (var i = 0; i < mesh.vertexCount; i++) {
			// Colour runs from white at vertex 0 towards black, never quite reaching it; 4
			// vertices give 0, 0.25, 0.5, 0.75.
			colors[i] = Color.Lerp(Color.white, Color.black, (float) i / mesh.vertexCount);
		}

		mesh.colors = colors;

		// Render.
		var renderObject = new GameObject();

		var filter = renderObject.AddComponent<MeshFilter>();
		filter.mesh = mesh;

		var meshRenderer = renderObject.AddComponent<MeshRenderer>();
	}
}
