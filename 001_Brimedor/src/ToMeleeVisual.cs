/*
 * Switches a unit's look from ranged to melee. Awake shows only the ranged renderers. The
 * SwitchState coroutine then swaps to the melee and switch renderers, plays a draw sound and the
 * switch clip, hides the switch renderers, and hands the melee idle and walk clips to
 * PausableAnimation and MoveVisual.
 */
using System.Collections;
using System.Collections.Generic;
using Brimedor;
using UnityEngine;

public class ToMeleeVisual : Visual
{
	public AnimationClip Clip;

	public AnimationClip MeleeIdle;

	public AnimationClip MeleeWalk;

	public AnimationClip MeleeDie;

	public List<Renderer> RangedRenderers;

	public List<Renderer> MeleeRenderers;

	public List<Renderer> SwitchRenderers;

	public List<Renderer> HideRenderers;

	public float MeleeWalkAnimatedSpeed;

	public float HideDelay;

	[Audio]
	public string audioItemName = "sfx_generic/sword_draw";

	[SerializeField]
	private PausableAnimation pausableAnimation;

	public override void Awake()
	{
		base.Awake();
		ToggleRenders(SwitchRenderers, false, "SwitchRenderers");
		ToggleRenders(MeleeRenderers, false, "MeleeRenderers");
		ToggleRenders(RangedRenderers, true, "RangedRenderers");
		if (pausableAnimation == null)
		{
			Log.WarnNullRef("Anim", "pausableAnimation", this);
			pausableAnimation = GetComponent<PausableAnimation>();
		}
	}

	private void ToggleRenders(List<Renderer> rends, bool toggle, string name)
	{
		// Null entries are logged with the list name and index and skipped.
		for (int i = 0; i < rends.Count; i++)
		{
			Renderer renderer = rends[i];
			if (renderer == null)
			{
				Log.ErrorNullRef("Anim", name + "[" + i + "]", this);
			}
			else
			{
				renderer.enabled = toggle;
			}
		}
	}

	public IEnumerator SwitchState()
	{
		ToggleRenders(RangedRenderers, false, "RangedRenderers");
		ToggleRenders(MeleeRenderers, true, "MeleeRenderers");
		ToggleRenders(SwitchRenderers, true, "SwitchRenderers");
		if (!string.IsNullOrEmpty(audioItemName))
		{
			Sound.Instance.Play(audioItemName);
		}
		// With a hide delay, the hide renderers go off partway through, and the two waits total
		// the unscaled clip length; a delay longer than the clip gives a zero second wait. Without
		// a delay, the wait is the clip length over TimeScale, so a 2 s clip at TimeScale 2 waits
		// 1 s.
		if (HideDelay > 0f)
		{
			pausableAnimation.Play(Clip, TimeScale);
			yield return WaitForSeconds(HideDelay);
			ToggleRenders(HideRenderers, false, "HideRenderers");
			yield return WaitForSeconds(Mathf.Max(Clip.length - HideDelay, 0f));
		}
		else
		{
			pausableAnimation.Play(Clip, TimeScale);
			yield return WaitForSeconds(Clip.length / TimeScale);
		}
		ToggleRenders(SwitchRenderers, false, "SwitchRenderers");
		GetComponent<PausableAnimation>().Idle = MeleeIdle;
		MoveVisual moveVisual = GetComponent<MoveVisual>();
		moveVisual.Clip = MeleeWalk;
		// The walk speed is replaced only when a positive value is set.
		if (MeleeWalkAnimatedSpeed > 0f)
		{
			moveVisual.AnimatedSpeed = MeleeWalkAnimatedSpeed;
		}
	}
}
