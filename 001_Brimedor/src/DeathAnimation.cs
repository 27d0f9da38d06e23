/*
 * Plays a unit's death when OnDie is called. It hides the listed renderers and picks the death
 * rule that matches the death type from the UnitRule on UnitSettings. It then applies the rule's
 * tint, plays the named death clip or freezes the animation, and schedules timed effects. Finally
 * it adds a FadeInOut to the root object after a delay. The effects and the fade run through the
 * pausable coroutine helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using Brimedor;

public class DeathAnimation : PausableCoroutineBehaviour
{
    private const float SquashLifeTime = 5.0f;
    private const float LightningLifeTime = 2.0f;

    [UnityEngine.SerializeField]
    private UnitSettings unitSettings;

    public UnitSettings UnitSettings { get { return unitSettings; } set { unitSettings = value; } }

    //List of Renders of unit that will be hide when dying
    public List<Renderer> HideRenderers;

    public float Speed = 1.0f;

    public GameObject RootObject;

    /// <summary>
    /// Chooses the object to fade: the explicit RootObject, otherwise the parent object, otherwise
    /// this object.
    /// </summary>
    private GameObject GetRootObject()
    {
        if(RootObject)
        {
            return RootObject;
        }
        else if(Transform.parent)
        {
            return Transform.parent.gameObject;
        }

        return gameObject;
    }

    /// <summary>
    /// Returns null when the rule names no visual or the registry has no such prefab. A missing
    /// attachment point falls back to the unit's transform, and the effect spawns unparented at
    /// that position.
    /// </summary>
    private BaseVisualEffect CreateVisualEffect(Unit unit, DeathFxVisualRule visualRule)
    {
        if (visualRule.Visual == null)
            return null;

        GameObject effectPrefab = EffectRegistry.FindByName(visualRule.Visual);
        if (effectPrefab == null)
            return null;

        Transform attachmentPoint = unit.GetAttachmentPoint(visualRule.AttachmentPoint);
        
        if (attachmentPoint == null)
            attachmentPoint = unit.Transform;

        return PoolService.GetVisualEffect(effectPrefab, null, attachmentPoint.position);
    }

    public void OnDie(DeathArgs args)
    {
        //Ensure the unit hide
        int i;
        // Renderers are hidden first, before any rule lookup, so the unit disappears even when no
        // rule matches.
        for (i = 0; i < HideRenderers.Count; i++)
        {
            HideRenderers[i].enabled = false;
        }

        float deathAnimationDuration = 0.0f;
        Unit unit = args.Unit;

        UnitRule unitRule = unitSettings.UnitRule;
        
        //Search for death rule
        UnitDeathRule deathRule = null;
        // A unit-level override wins over the event's death type unless the override is
        // Death.None.
        Death deathType = unit.OverrideDeath == Death.None ? args.Death : unit.OverrideDeath;
        var deaths = unitRule.Deaths;
        if (deaths == null) {
            Log.ErrorNullRef("DeathAnimation", " Deaths in UnitRule: "+unitRule.Name);
        }
        else
        {
            // An exact match wins and stops the search. Otherwise the last Regular entry seen is
            // kept as a fallback. Example: with deaths [Regular, Fire], type Ice yields Regular
            // and type Fire yields Fire.
            for(int iDeaths = 0; iDeaths < deaths.Count;iDeaths++)
            {
                var d = deaths[iDeaths];
                if(d.Death == deathType)
                {
                    deathRule = d;
                    break;
                }
                else if(d.Death == Death.Regular)
                {
                    deathRule = d;
                }
            }
        }

        // Without a rule, both values stay zero, so the fade component is added at once with zero
        // length.
        float fadeDelay = 0.0f;
        float fadeDuration = 0.0f;

        if (deathRule != null)
        {
            fadeDelay = deathRule.FadeDelay;
            fadeDuration = deathRule.FadeDuration;

            SetColor(args, deathRule);

            var namedClips = this.UnitSettings.PausableAnimation.NamedClips;
            PausableAnimation.NamedClip deathAnimationClip = null;
            if(deathRule != null && !string.IsNullOrEmpty(deathRule.Animation))
            {
                // The clip is found by the rule's Animation name among the PausableAnimation's
                // named clips. A miss is logged and treated as no clip.
                deathAnimationClip = namedClips.Find((c) => { return c.Name == deathRule.Animation; });
                if (deathAnimationClip == null)
                {
                    Log.ErrorNullRef("DeathAnimation", "Failed to find death clip '"+deathRule.Animation+"' in "+unitRule.Name);
                }
            }

            if (deathAnimationClip != null )
            {
                if(deathAnimationClip.Clip == null)
                {
                    Log.ErrorNullRef("Unit", " death clip named "+ deathAnimationClip.Name);
                }    
                else //have clip
                {
                    this.UnitSettings.PlayForever(deathAnimationClip.Clip);
                    deathAnimationDuration = deathAnimationClip.Clip.length;

                    // Example: a FadeDelay of 1 with a 2.5 s clip and FadeWaitForClip set gives a
                    // fade delay of 3.5 s.
                    if (deathRule.FadeWaitForClip)
                    {
                        fadeDelay += deathAnimationDuration;
                    }
                }
            }
            //can't find animationclip.
            else
            {
                // With no named clip found, the current pose is frozen instead of playing a death
                // clip.
                this.UnitSettings.PauseAnimation();
            }

            //VisualRule
            if(deathRule.Fx != null)
            {
                StartPausableCoroutine(PlayDeathEffects(unit, deathRule.Fx));

            }
        }

        // The fade is scheduled whether or not a death rule was found.
        StartPausableCoroutine(DelayedFadeOut(fadeDelay, fadeDuration));
        
        this.UnitSettings.PlayDeathSound();
    }

    private IEnumerator PlayDeathEffects(Unit targetUnit, DeathFxVisualRule[] fx)
    {
        // Effects are sorted by Delay and elapsed time accumulates once, so each Delay is measured
        // from the coroutine start. Example: delays 0.5 and 0.2 spawn the 0.2 effect first and the
        // 0.5 effect about 0.3 s later.
        var effects = from f in fx orderby f.Delay select f;

        float time = 0.0f;
        foreach(var effect in effects)
        {
            while (time < effect.Delay)
            {
                yield return null;
                time += Time.deltaTime;
            }

            CreateVisualEffect(targetUnit, effect);     
        }
    }

    private void SetColor(DeathArgs args, UnitDeathRule deathRule)
    {
        Unit unit = args.Unit;

        /// Set Color
        float[] color = deathRule.Color;
        // The color is applied only when exactly four components (RGBA) are given. Decolor and
        // overbright are applied only when positive.
        if (color != null && color.Length == 4)
        {
            unitSettings.MaterialEffect.SetColor(new Color(color[0], color[1], color[2], color[3]));
        }
        
        //Set Decolor
        float decolor = deathRule.Decolor;
        if (decolor > 0.0f)
        {
            unitSettings.MaterialEffect.SetDecolor(decolor);
        }

        //Set Overbright
        float overbright = deathRule.Overbright;
        if (overbright > 0.0f)
        {
            unitSettings.MaterialEffect.SetOverbright(overbright);
        }
    }

    private IEnumerator DelayedClip(AnimationClip clip, float seconds)
    {
        yield return WaitForSeconds(seconds);
		this.UnitSettings.PlayForever(clip);
    }
    private IEnumerator DelayedFadeOut(float seconds, float duration)
    {
        // A zero or negative delay skips the wait, so the fade component is added in the same
        // frame.
        if(seconds >0.0f)
            yield return WaitForSeconds(seconds);
        // The added FadeInOut fades out by default and then destroys the object it is on.
        FadeInOut fade = GetRootObject().AddComponent<FadeInOut>();
        fade.FadingLength = duration;
    }
}
