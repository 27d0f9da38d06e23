/*
 * Width over height; 1920x1080 gives 1.78, which is at or above 1.335, so wide.
 */
using UnityEngine;

public static class ScreenHelper
{
	public const float WideScreenRatio = 1.335f;

	public static float AspectRatio
	{
		get { return (float)Screen.width / Screen.height; }
	}
	
	public static bool IsWideScreen
	{
		get { return AspectRatio >= WideScreenRatio; }
	}
}
