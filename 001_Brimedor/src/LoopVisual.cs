/*
 * Plays an ability as a start clip, a loop and an end clip, with effects for each phase. Cast
 * plays the start effect and either the start clip fitted to charge-up, or the loop at once when
 * there is no start clip. Action hides a renderer, plays the loop effect and, after a start clip,
 * switches to the loop. Finish shows the renderer again, stops effects, plays the end effect and
 * fits the end clip to the finish time or stops the loop. Interrupt and destroy stop all three
 * effects.
 */
using JetBrains.Annotations;
using UnityEngine;

public class LoopVisual : Visual
{
	//temp fix to revert change "EnabledWhenRequired" in [RequireComponent(typeof(PausableAnimation))]
	[SerializeField]
	private PausableAnimation pausableAnimation;
	//temp fix to revert change "EnabledWhenRequired" in [RequireComponent(typeof(PausableAnimation))]
	public PausableAnimation PausableAnimation
	{
		get { return pausableAnimation; }
		set { pausableAnimation = value; }
	}

    public AnimationClip Loop;
    public AnimationClip Start;
    public AnimationClip End;
    public Renderer HideOnAction;
    public Effect StartEffect;
    public PlayEffectMode StartEffectMode;
    public Effect LoopEffect;
    public Effect EndEffect;
    public bool StopLoopEffect;
    /// <summary>
    /// Loop speed is picked in 1 ± LoopSpeedRandomness each time the loop starts, e.g. 0.1 gives
    /// 0.9 to 1.1.
    /// </summary>
    public float LoopSpeedRandomness;

    [Deprecated("Set up sound items in rules")]
    public string audioItemName;

    public override void DoCast(Ability ability)
    {
        if (StartEffect.Prefab)
            Play(StartEffect, StartEffectMode, ability.Args);
        if (Start)
        {
            var action = PausableAnimation.Play(Start);
            // A zero ChargeUp would divide by zero, so it is logged and the clip is frozen at
            // speed 0 instead.
            if (System.Math.Abs(ability.ChargeUp) < Mathf.Epsilon)
            {
                Log.Error("Game", ErrorCode.AbilityZeroTimeModifier, "ChargUp on the Ability=" + ability + " is zero", ability);
                action.Speed = 0;
            }
            else
            {
                // Fits the clip minus 0.1 s into ChargeUp; e.g. length 1.1 and ChargeUp 0.5 give
                // speed 2.
                action.Speed = (action.State.length - 0.1f) / ability.ChargeUp;
            }
        }
        else
            PausableAnimation.Play(Loop, 1f + Random.Range(-LoopSpeedRandomness, LoopSpeedRandomness));
    }

    public override void DoAction(Ability ability)
    {
        if (HideOnAction)
            HideOnAction.enabled = false;
        var effect = LoopEffect.Prefab ? LoopEffect.Play() : null;
        // The spawned effect gets the ability through a SetAbility message on its own components.
        if (effect)
            effect.SendMessage("SetAbility", ability);
        // Only switches to the loop when a start clip ran during cast; otherwise the loop is
        // already playing.
        if (Start && Loop)
            PausableAnimation.Play(Loop, 1f + Random.Range(-LoopSpeedRandomness, LoopSpeedRandomness));
    }

    public override void DoFinish(Ability ability)
    {
        if (HideOnAction)
            HideOnAction.enabled = true;

        StartEffect.Stop();
        if (StopLoopEffect)
            LoopEffect.Stop();
        // The loop effect is left running unless StopLoopEffect is set, while the end effect
        // starts on top.
        if (EndEffect.Prefab)
            EndEffect.Play();
        if (End)
        {
            var action = PausableAnimation.Play(End);
            // Same guard as in DoCast: a zero FinishTime is logged and the clip frozen.
            if (System.Math.Abs(ability.FinishTime) < Mathf.Epsilon)
            {
                Log.Error("Game", ErrorCode.AbilityZeroTimeModifier, "FinishTime on the Ability=" + ability + " is zero", ability);
                action.Speed = 0;
            }
            else
            {
                // Fits the whole end clip into FinishTime; e.g. length 1 and FinishTime 0.5 give
                // speed 2.
                action.Speed = End.length / ability.FinishTime;
            }
        }
        else
        {
            // Stops only if the loop is what is playing, so another clip is not cut off.
            if (PausableAnimation.IsPlaying(Loop))
                PausableAnimation.Stop();
        }
    }

    public override void DoInterrupt(Ability ability)
    {
        // Unlike DoFinish, all effects stop here whatever StopLoopEffect says, and no end clip
        // plays.
        StartEffect.Stop();
        LoopEffect.Stop();
        EndEffect.Stop();
        if (PausableAnimation.IsPlaying(Loop))
            PausableAnimation.Stop();
    }

    [UsedImplicitly]
    public void OnDestroy()
    {
        StartEffect.Stop();
        LoopEffect.Stop();
        EndEffect.Stop();
    }
}
