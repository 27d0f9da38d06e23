// Stand-in for the RageSpline component: a path through its own control points (local space), followed piecewise-linearly.
using System.Collections.Generic;
using UnityEngine;

public class RageSpline : MonoBehaviour
{
	public List<Vector3> points = new List<Vector3>();

	/// <summary>
	/// 0 is the first point and 1 the last; each segment between points gets an equal share.
	/// </summary>
	public Vector3 GetPositionWorldSpace(float splinePosition)
	{
		if (points.Count == 0)
		{
			return transform.position;
		}
		float scaled = Mathf.Clamp01(splinePosition) * (points.Count - 1);
		int index = Mathf.Min((int)scaled, Mathf.Max(points.Count - 2, 0));
		int next = Mathf.Min(index + 1, points.Count - 1);
		return Vector3.Lerp(transform.TransformPoint(points[index]), transform.TransformPoint(points[next]), scaled - index);
	}
}
