/*
 * Draws the stage's total field as a debug rectangle, with its visibility kept in the
 * TotalFieldRect debug setting.
 */
using UnityEngine;

public class DebugTotalFieldRect : DebugRect<DebugTotalFieldRect>
{
	protected override bool GetShow()
	{
		return Singleton<DebugSettings>.Instance.TotalFieldRect;
	}

	protected override void SetShow(bool value)
	{
		Singleton<DebugSettings>.Instance.TotalFieldRect = value;
	}

	protected override Rect GetRect()
	{
		return PausableSingleton<Stage>.Instance.TotalField;
	}
}
