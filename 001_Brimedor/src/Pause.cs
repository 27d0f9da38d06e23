/// <summary>
/// Nested game pause: every pausable behaviour stands still while PauseCount is above zero.
/// </summary>
public class Pause : PausableSingleton<Pause>
{
	public int PauseCount { get; set; }

	public void StartPause()
	{
		PauseCount++;
	}

	/// <summary>
	/// Ends one pause, or every pause when all is set.
	/// </summary>
	public void StopPause(bool all)
	{
		PauseCount = all ? 0 : PauseCount - 1;
	}
}
