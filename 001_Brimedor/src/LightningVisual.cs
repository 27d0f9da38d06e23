/*
 * Drives a lightning ability's look on its caster. Awake spawns a cloud object from the pool at a
 * height given as a fraction of the screen. Casting plays the caster clip timed so its action
 * frame lands at the end of charge-up plus duration, and starts every tiled texture animator under
 * the clouds. Finish or interrupt stops those animators. A cooldown can mark the caster as tired
 * until the ability is ready again. On destroy the clouds are given a fade component rather than
 * being removed at once.
 */
using UnityEngine;

public class LightningVisual : Visual
{
    /// <summary>
    /// Fraction of the camera's pixel height where the clouds sit, e.g. 0.8 is four fifths of the
    /// way up.
    /// </summary>
    public float CloudScreenHeight;
    public GameObject Clouds;
    public int ActionFrame;
    public AnimationClip Clip;
    public bool TiredOnCooldown;
    [Deprecated("Set up sound items in rules")]
    public string AudioItemName;

    private float cloudHeight;
    private GameObject clouds;
    private PausableAnimation animation;


    public override void Awake()
    {
        base.Awake();

        animation = GetComponent<PausableAnimation>();

        if (Clouds)
        {
            clouds = (GameObject) PoolService.Instantiate(Clouds);
            // Converts that screen height into a world y; only y is used, and x is forced to 0
            // below.
            cloudHeight = Camera.main.ScreenToWorldPoint(new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight*CloudScreenHeight)).y;
            clouds.transform.position = new Vector3(0, cloudHeight, 0);
        }
    }

    public override void DoCast(Ability ability)
    {
        var action = animation.Play(Clip);
        // Treating frames as 1/30 s, ActionFrame 15 is 0.5 s into the clip; with ChargeUp plus
        // Duration of 1 s the speed is 0.5, so that frame plays as the action fires.
        action.Speed = ActionFrame/30f/(ability.ChargeUp + ability.Duration);
        if (Clouds)
        {
            foreach (var animator in clouds.GetComponentsInChildren<TiledTextureAnimator>())
            {
                animator.Play();
            }
        }
    }

    public override void DoAction(Ability ability)
    {
    }

    public override void DoFinish(Ability ability)
    {
        if (Clouds)
        {
            foreach (var animator in clouds.GetComponentsInChildren<TiledTextureAnimator>())
            {
                animator.Stop();
            }
        }
    }

    public override void DoInterrupt(Ability ability)
    {
        // An interrupt only needs the clouds stopped, the same as a normal finish.
        DoFinish(ability);
    }

    public void OnDestroy()
    {
        if (clouds)
        {
            // The clouds outlive this visual and fade out over 2 via FadeInOut.
            var fadeInOut = clouds.AddComponent<FadeInOut>();
            fadeInOut.FadingLength = 2;
        }
    }

    public override void DoCooldown(Ability ability)
    {
        if (TiredOnCooldown)
        {
            StartPausableCoroutine(PlayCooldown(ability));
        }
    }

    private System.Collections.IEnumerator PlayCooldown(Ability ability)
    {
        // Held true until the ability reports ready, so the caster's animation shows the tired
        // state for the whole cooldown.
        animation.ActiveAbilityOnCooldown = true;
        while (!ability.IsReady) yield return null;
        animation.ActiveAbilityOnCooldown = false;
    }
}
