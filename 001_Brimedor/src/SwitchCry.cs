/*
 * Switches a unit's cry animation, effect and sound by the parent troll's health. Above half
 * health it plays the first cry, and at or below half the second. Each cry is started once and
 * left running while the other is stopped. A missing troll or animation component stops both, and
 * so does destruction.
 */
using UnityEngine;
using Brimedor;

public class SwitchCry : MonoBehaviour
{
	public AnimationClip Cry1;

	[SerializeField]
	[Audio]
	private string cry1Sound;

	public AnimationClip Cry2;

	[Audio]
	[SerializeField]
	private string cry2Sound;

	public Effect Cry1Effect;

	public Effect Cry2Effect;

	private PausableAnimation pausableAnimation;

	private Troll troll;

	private AnimationClip current;

	public void Start()
	{
		troll = base.transform.parent.GetComponent<Troll>();
		pausableAnimation = GetComponent<PausableAnimation>();
	}

	public void Update()
	{
		if (troll == null || pausableAnimation == null)
		{
			StopCry(Cry1Effect, cry1Sound);
			StopCry(Cry2Effect, cry2Sound);
		}
		else if (troll.HealthPercent > 0.5f)
		{
			// The remembered clip keeps the same cry from restarting every frame.
			if (current != Cry1)
			{
				current = Cry1;
				pausableAnimation.Play(Cry1);
				Cry1Effect.Play();
				Sound.Instance.Play(cry1Sound);
				Cry2Effect.Stop();
				Sound.Instance.Stop(cry2Sound);
			}
		}
		else if (current != Cry2)
		{
			current = Cry2;
			pausableAnimation.Play(Cry2);
			Cry2Effect.Play();
			Sound.Instance.Play(cry2Sound);
			Cry1Effect.Stop();
			Sound.Instance.Stop(cry1Sound);
		}
	}

	/// <summary>
	/// Stops the effect always, but touches sound only when a Sound instance exists.
	/// </summary>
	private void StopCry(Effect cry, string sound)
	{
		cry.Stop();
		if (Singleton<Sound>.HasInstance())
		{
			Sound.Instance.Stop(sound);
		}
	}

	private void OnDestroy()
	{
		StopCry(Cry1Effect, cry1Sound);
		StopCry(Cry2Effect, cry2Sound);
	}
}
