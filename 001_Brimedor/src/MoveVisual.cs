/*
 * Animates a walking unit so clip speed matches ground speed and footsteps fire in step. Awake
 * caches the mirror-independent scale of the animated transform, and Start gives the walk clip a
 * random phase. Each move step picks the main or alternate clip from the ability's index and sets
 * its speed from the unit's speed. It then feeds the clip's normalized time to FootStep, which is
 * reset whenever that time wraps into a new cycle.
 */
using UnityEngine;

public class MoveVisual : Visual
{
    public FootStep FootStep;
    public AnimationClip Clip;
    /// <summary>
    /// Unscaled ground speed at which the clip plays at speed 1; it is multiplied by the cached
    /// scale before use.
    /// </summary>
    public float AnimatedSpeed;
    public AnimationClip AltClip;
    public float AltAnimatedSpeed;
    [SerializeField]
    private PausableAnimation pausableAnimation;
    [SerializeField]
    private Transform animationScale;
    private float cachedScale;
    /// <summary>
    /// Starts at -1 so the first step never looks like a wrap and never resets FootStep.
    /// </summary>
    private float previousNormalizedTime = -1;

	public PausableAnimation PausableAnimation
	{
        get { return pausableAnimation; }
		set { pausableAnimation = value; }
	}

    public Transform AnimationScale
    {
        get { return animationScale; }
        set { animationScale = value; }
    }

    public float CachedScale
    {
        get { return cachedScale; }
    }

    public override void Awake()
    {
        base.Awake();
        // Absolute value, since a negative x scale only mirrors the model and must not flip the
        // speed's sign.
        cachedScale = Mathf.Abs(animationScale.localScale.x);
    }

    public void Start()
    {
        var action = pausableAnimation.FindAction(Clip);
        if (action == null)
            return;
        // A random phase keeps several walkers from stepping in unison.
        action.State.normalizedTime = Random.value;
    }

    public override void DoAction(Ability ability)
    {
        var clip = Clip;
        var animSpeed = AnimatedSpeed;
        // Any positive index chooses the alternate clip, but only when one is assigned.
        if (ability.Args.Index > 0 && AltClip)
        {
            clip = AltClip;
            animSpeed = AltAnimatedSpeed;
        }
        UpdateActionSpeed(ability, clip, animSpeed);
        // A drop in normalized time means the clip looped, e.g. 0.95 then 0.05, so footsteps are
        // rearmed for the new cycle.
        if (previousNormalizedTime > pausableAnimation.StepNormalizedTime)
        {
            FootStep.Reset();
        }
        FootStep.Play(pausableAnimation.StepNormalizedTime);
        previousNormalizedTime = pausableAnimation.StepNormalizedTime;
    }

    private void UpdateActionSpeed(Ability ability, AnimationClip clip, float animatedSpeed)
    {
        var action = pausableAnimation.Step(clip);
        var unit = ability.Unit;
        if (action == null)
        {
            Log.ErrorNullRef("Game", "action", this);
            return;
        }
        if (unit == null)
        {
            Log.ErrorNullRef("Game", "unit", this);
            return;
        }

        // E.g. BaseSpeed 2, MoveSpeedFactor 1, animatedSpeed 1 and scale 2 give speed 1; doubling
        // the move factor doubles playback.
        action.Speed = unit.BaseSpeed*ability.MoveSpeedFactor/(animatedSpeed*cachedScale);
    }
}
