/*
 * Plays a start clip fitted to charge-up, a stretch clip fitted to the action's duration, then an
 * end clip fitted to the finish time or a plain stop.
 */
using UnityEngine;

public class StretchVisual : Visual
{
    public AnimationClip Stretch;
    public AnimationClip Start;
    public AnimationClip End;

    private PausableAnimation animation;

    public override void Awake()
    {
        base.Awake();

        animation = GetComponent<PausableAnimation>();
    }

    public override void DoCast(Ability ability)
    {
        if (Start)
        {
            var action = animation.Play(Start);
            // Fits the whole start clip into ChargeUp, e.g. a 1 s clip and 0.5 s charge-up give
            // speed 2.
            action.Speed = Start.length / ability.ChargeUp;
        }
    }

    public override void DoAction(Ability ability)
    {
        // The stretch clip plays only when a start clip exists as well.
        if (Start && Stretch)
        {
            // E.g. a 2 s stretch clip over a 4 s Duration gives speed 0.5.
            var ratio = Stretch.length / ability.Duration;
            var action = animation.Play(Stretch);
            action.Speed = ratio;
        }
    }

    public override void DoFinish(Ability ability)
    {
        if (End)
        {
            var action = animation.Play(End);
            action.Speed = End.length / ability.FinishTime;
        }
        else
        {
            // Without an end clip the stretch is stopped, but only if it is the clip playing.
            if (animation.IsPlaying(Stretch))
                animation.Stop();
        }
    }

    public override void DoInterrupt(Ability ability)
    {
        // Stops whatever clip is playing, not only this visual's clips.
        if (animation.IsPlaying())
            animation.Stop();
    }

    private void OnDestroy()
    {
    }
}
