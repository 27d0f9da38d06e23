using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Behaviour with its own time: it stands still while this behaviour is paused or while the
/// game's Pause count is above zero, and runs at GlobalTimeScale otherwise.
/// </summary>
public class PausableCoroutineBehaviour : BehaviourExt
{
	public static float GlobalTimeScale = 1f;

	/// <summary>
	/// Playback speed of this behaviour's animations; deltaTime does not include it.
	/// </summary>
	public float TimeScale = 1f;

	[NonSerialized]
	private bool paused;

	public static bool PauseAll
	{
		get { return PausableSingleton<Pause>.HasInstance() && PausableSingleton<Pause>.Instance.PauseCount > 0; }
	}

	protected bool IsPaused
	{
		get { return paused || PauseAll; }
	}

	public float deltaTime
	{
		get { return IsPaused ? 0f : Time.deltaTime * GlobalTimeScale; }
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	/// <summary>
	/// Runs the routine one step per frame while not paused; nested routines are paused too.
	/// </summary>
	public Coroutine StartPausableCoroutine(IEnumerator routine)
	{
		return StartCoroutine(RunPausable(routine));
	}

	private IEnumerator RunPausable(IEnumerator routine)
	{
		while (true)
		{
			while (IsPaused)
			{
				yield return null;
			}
			if (!routine.MoveNext())
			{
				yield break;
			}
			var nested = routine.Current as IEnumerator;
			yield return nested != null ? RunPausable(nested) : routine.Current;
		}
	}

	/// <summary>
	/// Waits the given seconds of this behaviour's time.
	/// </summary>
	public IEnumerator WaitForSeconds(float seconds)
	{
		for (float time = 0f; time < seconds; time += deltaTime)
		{
			yield return null;
		}
	}
}
