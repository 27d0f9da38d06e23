/*
 * Shows the Stage's apparent mojo in a LabelCounter, either jumping to a new value or animating
 * toward it. Start sets the initial value and subscribes to Mojo.ApparentChanged only when a Stage
 * exists. Visibility combines the current level's mojo flag with a flag set through SetActive, and
 * is re-applied on enable, on each mojo change and on SetActive.
 */
using System;
using Brimedor;
using UnityEngine;
using UnityEngine.UI;

public class MojoLabel : SingletonMonoBehaviour<MojoLabel>
{
    [SerializeField]
    LabelCounter labelCounter;
    [SerializeField]
    TutorialElement tutorialElement;
    [SerializeField]
    Transform effectPoint;
    /// <summary>
    /// Combined with the stage checks in IsActive, so false hides the counter even when the level
    /// shows mojo.
    /// </summary>
    bool isActive = true;

    public TutorialElement TutorialElement
    {
        get
        {
            return tutorialElement;
        }
        set
        {
            tutorialElement = value;
        }
    }

    public Transform EffectPoint
    {
        get
        {
            return effectPoint;
        }
        set
        {
            effectPoint = value;
        }
    }

    //Lifecycle

    public void Start()
    {
        if (PausableSingleton<Stage>.HasInstance())
        {
            // The counter jumps to the current value before subscribing, so it starts in sync
            // without animating.
            labelCounter.JumpToValue(PausableSingleton<Stage>.Instance.Mojo.Apparent);
            PausableSingleton<Stage>.Instance.Mojo.ApparentChanged += MojoChangedEvent;
        }
    }

    public void OnEnable()
    {
        labelCounter.SetActive(IsActive);
    }

    bool IsActive
    {
        get
        {
            // False when there is no Stage, no generated level, the level disables mojo, or
            // SetActive(false) was called.
            return PausableSingleton<Stage>.HasInstance() && PausableSingleton<Stage>.Instance.GeneratedLevel != null && !PausableSingleton<Stage>.Instance.GeneratedLevel.MojoDisabled
                   && isActive;
        }
    }

    public Vector3 TutorialEffectPosition
    {
        get
        {
            return EffectPoint.position;
        }
    }

    void MojoChangedEvent(int apparentMojo, bool immediate)
    {
        labelCounter.SetActive(IsActive);

        // Immediate changes jump the counter; others set a target it moves toward.
        if (immediate)
        {
            ChangeMojoImmediately(apparentMojo);
        }
        else
        {
            ChangeMojo(apparentMojo);
        }
    }

    /// <summary>
    /// Changes the mojo immediately.
    /// </summary>
    /// <param name="apparentMojo">Mojo.</param>
    void ChangeMojoImmediately(int apparentMojo)
    {
        labelCounter.JumpToValue(apparentMojo);
    }

    /// <summary>
    /// Changes the mojo over time. Suitable for killing trolls.
    /// </summary>
    /// <param name="apparentMojo">Troll mojo.</param>
    void ChangeMojo(int apparentMojo)
    {
        // Negative values are clamped, so -5 becomes a target of 0.
        labelCounter.TargetValue = Mathf.Clamp(apparentMojo, 0, Int32.MaxValue);
    }

    public void SetActive(bool active)
    {
        isActive = active;
        labelCounter.SetActive(IsActive);
    }

    /// <summary>
    /// Tells callers whether the animated counter has reached its target.
    /// </summary>
    public bool IsCounterAtTargetValue
    {
        get
        {
            return labelCounter.IsAtTargetValue;
        }
    }
}
