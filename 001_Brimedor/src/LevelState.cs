/// <summary>
/// Level status: zero while playing, positive for victory, negative for defeat or surrender.
/// </summary>
public enum LevelState
{
	Playing = 0,
	Victory = 1,
	Defeat = -1,
	Surrender = -2
}
