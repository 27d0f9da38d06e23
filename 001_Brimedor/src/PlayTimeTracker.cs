using UnityEngine;

/// <summary>
/// Counts the seconds played into GameProgressData.TotalSecondsPlayed, saved with the next upload
/// like the other counters.
/// </summary>
public class PlayTimeTracker : Singleton<PlayTimeTracker>
{
	private float unsavedSeconds;

	public int TotalPlayTime
	{
		get { return GameProgress.IsLoaded ? Singleton<GameProgress>.Instance.Data.TotalSecondsPlayed : 0; }
	}

	private void Update()
	{
		if (!GameProgress.IsLoaded)
			return;
		unsavedSeconds += Time.unscaledDeltaTime;
		int seconds = (int)unsavedSeconds;
		unsavedSeconds -= seconds;
		Singleton<GameProgress>.Instance.Data.TotalSecondsPlayed += seconds;
	}
}
