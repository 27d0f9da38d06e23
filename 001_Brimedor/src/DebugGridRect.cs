/*
 * Draws the stage's grid rectangle as a debug overlay, with its visibility kept in the GridRect
 * debug setting.
 */
using UnityEngine;

public class DebugGridRect : DebugRect<DebugGridRect>
{
	protected override Rect GetRect()
	{
		return PausableSingleton<Stage>.Instance.GridRect;
	}

	protected override bool GetShow()
	{
		return Singleton<DebugSettings>.Instance.GridRect;
	}

	protected override void SetShow(bool value)
	{
		Singleton<DebugSettings>.Instance.GridRect = value;
	}
}
