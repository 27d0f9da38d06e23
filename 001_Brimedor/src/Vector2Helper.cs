using UnityEngine;

/// <summary>
/// Grid and rotation helpers for Vector2; angles are in degrees.
/// </summary>
public static class Vector2Helper
{
	/// <summary>
	/// The nearest grid cell: cells are centred on whole numbers.
	/// </summary>
	public static Vector2 ToGrid(this Vector2 position)
	{
		return new Vector2(Mathf.Floor(position.x + 0.5f), Mathf.Floor(position.y + 0.5f));
	}

	/// <summary>
	/// Rotates counter-clockwise.
	/// </summary>
	public static Vector2 Rotate(Vector2 vector, float degrees)
	{
		float radians = degrees * Mathf.Deg2Rad;
		float sin = Mathf.Sin(radians);
		float cos = Mathf.Cos(radians);
		return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
	}

	public static Vector2 RotateAround(Vector2 point, Vector2 pivot, float degrees)
	{
		return pivot + Rotate(point - pivot, degrees);
	}

	/// <summary>
	/// The heading of the vector, clockwise from up: (0, 1) is 0 and (1, 0) is 90.
	/// </summary>
	public static float GetRotation(Vector2 vector)
	{
		return Mathf.Atan2(vector.x, vector.y) * Mathf.Rad2Deg;
	}
}
