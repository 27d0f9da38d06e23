/*
 * A Visual for a unit that has been dropped. Drop plays the landing clip once, waits for its
 * length, and then sets the PausableAnimation's Idle clip to droppedIdle. With no landing clip the
 * coroutine ends at once and Idle is left unchanged.
 */
using UnityEngine;
using System;
using System.Collections;
using Object = UnityEngine.Object;
using Brimedor;

public class DroppedUnitVisual : Visual
{
    [UnityEngine.SerializeField]
    private PausableAnimation pausableAnimation;

    [SerializeField]
    private AnimationClip droppedClip;

    [SerializeField]
    private AnimationClip droppedIdle;

    public override void Awake()
    {
        base.Awake();
        // When the reference is not wired, a warning is logged and the component is taken from the
        // same object instead.
        if (pausableAnimation == null)
        {
            Log.WarnNullRef("Anim", "pausableAnimation", this);
            pausableAnimation = GetComponent<PausableAnimation>();
        }
    }

    public IEnumerator Drop()
    {
        if(droppedClip == null ) 
            yield break;

        pausableAnimation.Play(droppedClip, 1.0f, false, 0.0f);
        yield return WaitForSeconds(droppedClip.length);
        pausableAnimation.Idle = droppedIdle;
    }
}
