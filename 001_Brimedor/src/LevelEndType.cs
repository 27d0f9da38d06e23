/// <summary>
/// How a level ended: defeat, surrender or victory.
/// </summary>
public enum LevelEndType
{
	Defeat,
	Surrender,
	Victory
}
