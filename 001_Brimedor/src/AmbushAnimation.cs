/*
 * Plays an ambush cue on a unit. At start the unit shows its EyesOff clip. A pausable coroutine
 * later switches it to Idle for Duration seconds and then back to EyesOff. The delay passed in is
 * counted to the end of the Idle phase.
 */
using UnityEngine;
using System.Collections;

public class AmbushAnimation : PausableCoroutineBehaviour 
{
    public const float Duration = 5.0f;

    public AnimationClip Idle;
    public AnimationClip EyesOff;
    
    [System.NonSerialized]
    private UnitSettings settings;
    
    public UnitSettings Settings
    {
        get { return settings; }
        set { settings = value; }
    }

    void Start()
    {
        Settings = GetComponentInChildren<UnitSettings>();
        Settings.PlayAnimation(EyesOff, 0.0f);
    }

    private void StartAmbushAnimation(float delay)
    {
        StartPausableCoroutine(DoAmbushAnimation(delay));
    }

    private IEnumerator DoAmbushAnimation(float delay)
    {
        // Duration is subtracted so that Idle ends at the requested time. Example: a delay of 8
        // waits 3 seconds and then plays Idle for 5. A delay of 4 gives -1, so there is no wait
        // and Idle starts at once.
        delay -= Duration;
        if (delay > Mathf.Epsilon)
        {
            yield return WaitForSeconds(delay);
        }

        if (Settings != null)
        {
            Settings.PlayAnimation(Idle, 0.0f);

            yield return WaitForSeconds(Duration);

            Settings.PlayAnimation(EyesOff, 0.0f);
        }
    }
}
