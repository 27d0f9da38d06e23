/*
 * Plays a spring as two clips in sequence, activate then arm, crossfading each on layer 0. The
 * running flag makes further triggers do nothing until both clips have finished.
 */
using System.Collections;
using UnityEngine;

public class SpringAnimation : PausableCoroutineBehaviour
{
	public Animation SpringObject;

	public AnimationClip ActivateClip;

	public AnimationClip ArmClip;

	private bool running;

	private Animation springAnimation;

	public override void Awake()
	{
		base.Awake();
		springAnimation = SpringObject.GetComponent<Animation>();
	}

	private void OnSpring()
	{
		if (!running)
		{
			StartCoroutine(OnStartPlaySpring());
		}
	}

	private IEnumerator OnStartPlaySpring()
	{
		running = true;
		SetClip(ActivateClip);
		yield return new WaitForSeconds(ActivateClip.length);
		SetClip(ArmClip);
		yield return new WaitForSeconds(ArmClip.length);
		running = false;
	}

	public void SetClip(AnimationClip clip)
	{
		// Indexing by name needs the clip to be present in the Animation component.
		springAnimation[clip.name].layer = 0;
		springAnimation.CrossFade(clip.name);
	}
}
