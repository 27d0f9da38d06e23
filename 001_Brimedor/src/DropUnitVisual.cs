/*
 * A Visual whose DropAttachedUnit coroutine plays one clip once on a PausableAnimation. The
 * coroutine finishes when the clip's length has elapsed, so a caller can yield on it until the
 * drop animation is done.
 */
using UnityEngine;
using Brimedor;

using System;
using System.Collections;
using Object = UnityEngine.Object;

public class DropUnitVisual : Visual
{
    [UnityEngine.SerializeField]
    private PausableAnimation pausableAnimation;

    [SerializeField]
    private AnimationClip clip;

    public override void Awake()
    {
        base.Awake();
        // A reference missing from serialization is logged and then looked up on the same object.
        if (pausableAnimation == null)
        {
            Log.WarnNullRef("Anim", "pausableAnimation", this);
            pausableAnimation = GetComponent<PausableAnimation>();
        }
    }
    void Start()
    {

    }
    public IEnumerator DropAttachedUnit()
    {
        pausableAnimation.Play(clip, 1.0f, false, 0.0f);

        yield return WaitForSeconds(clip.length);
    }
}
