/*
 * Drives an animation clip in step with an ability's timing. Casting starts the clip and sets its
 * speed, finishing sets a new speed so the clip ends on time, and interrupting stops it. The
 * action handle stored by DoCast is used by the later calls, which leave it alone until a cast has
 * happened.
 */
using System;
using Brimedor;
using UnityEngine;

public class ActionVisual : Visual
{
    [SerializeField]
    private PausableAnimation pausableAnimation;

    public int                    ActionFrame;
    public AnimationClip          Clip;
    private PausableAnimation.Action action;

    public PausableAnimation PausableAnimation
	{
		get { return pausableAnimation; }
		set { pausableAnimation = value; }
	}

	public override void DoCast(Ability ability)
    {
        action = pausableAnimation.Play(Clip);
        var duration = ability.ChargeUp + ability.Duration;
        if (Math.Abs(duration) < 0.01f)
        {
            //Zero causes an infinite speed
            duration = 1;
        }
        // Reaches ActionFrame, counted at 30 frames per second, when charge-up plus duration ends:
        // frame 15 over 0.25 s gives 15 / 30 / 0.25 = speed 2.
        action.Speed   = ActionFrame / 30f / duration;
        action.Ability = ability;
    }

    public override void DoAction(Ability ability)
    {
        base.DoAction(ability);
    }

    public override void DoFinish(Ability ability)
    {
        if (action != null)
        {
            var duration = ability.FinishTime;
            if (Math.Abs(duration) < 0.01f)
            {
                //Zero causes an infinite speed
                duration = 1;
            }
            // Plays the rest of the clip within FinishTime: clip length 1, time 0.4 and FinishTime
            // 0.3 give 0.6 / 0.3 = speed 2.
            action.Speed = (action.State.length - action.State.time) / duration;
        }
    }

    public override void DoInterrupt(Ability ability)
    {
        if (action != null && pausableAnimation.IsPlaying(action.State.clip))
        {
            pausableAnimation.Stop();
        }
    }
}
