using UnityEngine;

public static class RectHelper
{
	/// <summary>
	/// A random point inside the rect, drawn with UnityEngine.Random.
	/// </summary>
	public static Vector2 RandomValue(Rect rect)
	{
		return new Vector2(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
	}
}
