/*
 * Draws the stage's game field as a debug rectangle, with its visibility kept in the GameFieldRect
 * debug setting.
 */
using UnityEngine;

public class DebugGameFieldRect : DebugRect<DebugGameFieldRect>
{
	protected override bool GetShow()
	{
		return Singleton<DebugSettings>.Instance.GameFieldRect;
	}

	protected override void SetShow(bool value)
	{
		Singleton<DebugSettings>.Instance.GameFieldRect = value;
	}

	protected override Rect GetRect()
	{
		return PausableSingleton<Stage>.Instance.GameField;
	}
}
