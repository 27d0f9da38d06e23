/// <summary>
/// Turns a polygon's 2D vertices into an integer array of triangle indices.
/// </summary>
public interface IRageTriangulator
{
	int[] Triangulate(UnityEngine.Vector2[] verts);
}
