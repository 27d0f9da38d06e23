using System;

/// <summary>
/// Runs PausableUpdate every frame unless it is paused or Stopped; OnPaused runs when a pause
/// begins.
/// </summary>
public class PausableBehaviour : PausableCoroutineBehaviour
{
	[NonSerialized]
	private bool wasPaused;

	public bool Stopped { get; set; }

	protected virtual void Update()
	{
		bool paused = IsPaused;
		if (paused && !wasPaused)
		{
			OnPaused();
		}
		wasPaused = paused;
		if (!paused && !Stopped)
		{
			PausableUpdate();
		}
	}

	protected virtual void PausableUpdate()
	{
	}

	protected virtual void OnPaused()
	{
	}
}
