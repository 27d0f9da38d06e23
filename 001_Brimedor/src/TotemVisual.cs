/*
 * Plays a caster clip and effects for a totem ability. Cast plays the cast effect and the clip,
 * timed so ActionFrame falls at the end of charge-up plus duration, and keeps the clip's action.
 * Action plays the action effect and drops an impact effect ahead of the caster on its facing
 * side. Finish speeds up the rest of that clip to fit the finish time. Interrupt stops it, and
 * cooldown can mark the caster tired until the ability is ready.
 */
using System.Collections;
using UnityEngine;
using TrollsModel;

public class TotemVisual : Visual
{
    public int ActionFrame;
    public AnimationClip Clip;
    public bool TiredOnCooldown;
    public Effect CastEffect;
    public PlayEffectMode CastEffectMode;
    public Effect ActionEffect;
    public PlayEffectMode ActionEffectMode;
    [Deprecated("Set up sound items in rules")]
    public string audioItemName;

    public float ImpactOffset;
    public GameObject ImpactEffectPrefab;
    public float ImpactEffectDuration;
    
    /// <summary>
    /// Set in DoCast and read by DoFinish and DoInterrupt, so those expect a cast to have run
    /// first.
    /// </summary>
    private PausableAnimation.Action action;
    private PausableAnimation animation;

    public override void Awake()
    {
        base.Awake();

        animation = GetComponent<PausableAnimation>();
    }

    public override void DoCast(Ability ability)
    {
        if (CastEffect.Prefab)
            Play(CastEffect, CastEffectMode, ability.Args);
        action = animation.Play(Clip);
        // ActionFrame at 1/30 s per frame; e.g. frame 30 is 1 s, and ChargeUp plus Duration of 2 s
        // gives speed 0.5.
        action.Speed = ActionFrame/30f/(ability.ChargeUp + ability.Duration);
    }

    public override void DoAction(Ability ability)
    {
        base.DoAction(ability);
        if (ActionEffect.Prefab)
            Play(ActionEffect, ActionEffectMode, ability.Args);
        if (ImpactEffectPrefab)
        {
            var facing = ability.Unit.Facing;
            var efx = (GameObject)PoolService.Instantiate(ImpactEffectPrefab);
            // Offset is mirrored by facing: ImpactOffset 1.5 puts the effect 1.5 right when facing
            // right, 1.5 left otherwise.
            efx.transform.position = Transform.parent.position + 
                new Vector3(ImpactOffset, 0) * (facing == Facing.Right ? 1 : -1);
            // A duration of zero or less leaves the effect in place with no timed removal.
            if (ImpactEffectDuration > 0)
                PoolService.Destroy(efx, ImpactEffectDuration);
        }
    }
    
    public override void DoFinish(Ability ability)
    {
        if (action != null)
            action.Speed = (action.State.length - action.State.time) / ability.FinishTime;
    }

    public override void DoInterrupt(Ability ability)
    {
        // Stops only if the clip started at cast is still the one playing.
        if (animation.IsPlaying(action.State.clip))
            animation.Stop();
    }

    public override void DoCooldown(Ability ability)
    {
        if (TiredOnCooldown)
        {
            StartPausableCoroutine(PlayCooldown(ability));
        }
    }

    private IEnumerator PlayCooldown(Ability ability)
    {
        animation.ActiveAbilityOnCooldown = true;
        while (!ability.IsReady)
            yield return null;
        // Cleared once the ability reports ready, ending the tired state.
        animation.ActiveAbilityOnCooldown = false;
    }
}
