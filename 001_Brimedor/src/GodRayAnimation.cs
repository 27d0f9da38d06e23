/*
 * Pulses a god ray by cycling the _TintColor alpha on the target renderers. Alpha rises from 0 to
 * targetAlpha over interval seconds, falls back, and repeats. The tint RGB stays fixed. The
 * interval and peak alpha are picked once at start from their ranges.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Enumerable = System.Linq.Enumerable;
using Random = System.Random;



public class GodRayAnimation : PausableBehaviour
{
    private const string TintColor = "_TintColor";
    [SerializeField]
    [RequiredField]
    private List<Renderer> targetRenders;

    [SerializeField]
    private Vector2 intervalRange = new Vector2(3f, 6f);

    [SerializeField]
    private Vector2 maxAlphaRange = new Vector2 (0.2f, 0.35f);

    [SerializeField]
    private Color tintColor = new Color();


    private Color initColor;
    private float interval; //how often a god ray goes off.
    private float targetAlpha;
    private float time;
    private bool fadingOut;
    private Color color;
    /// <summary>
    /// Unity's editor Reset callback: collects all child renderers and restores the default ranges.
    /// </summary>
    public void Reset()
    {
        targetRenders = Enumerable.ToList(GetComponentsInChildren<Renderer>());
        intervalRange = new Vector2(3f, 6f);
        maxAlphaRange = new Vector2(0.2f, 0.35f);
    }

    public void SetColor(Color color)
    {
        for(int iRender =0; iRender < targetRenders.Count; iRender++)
        {
            Renderer render = targetRenders[iRender];


            // render.material gives each renderer its own material instance to tint.
            render.material.SetColor(TintColor, color);
        }
    }
    // Use this for initialization
    public void Start ()
    {
        //set initial render  color to 0 
        //and complete tint color.
        initColor = tintColor;
        initColor.a = 0.0f; 
        SetColor(initColor);

        // The namespace is written out because Random is aliased to System.Random here. Float
        // Range includes both ends.
        interval = UnityEngine.Random.Range(intervalRange.x , intervalRange.y);
        targetAlpha = UnityEngine.Random.Range(maxAlphaRange.x, maxAlphaRange.y);
        time = 0.0f;
	}

    private void FadeIn()
    {
        color = initColor;
        color.a = Mathf.Lerp(0, targetAlpha, time / interval);
        SetColor(color);
    }

    private void FadeOut()
    {
        color = initColor;
        color.a = Mathf.Lerp(targetAlpha, 0.0f, time / interval);
        SetColor(color);
    }

    protected override void PausableUpdate()
    {
        if (fadingOut) 
        {
            FadeOut();
        }
        else
        {
            FadeIn();
        }

        // Time advances after the color is set, so each phase's last frame can fall short of its
        // end value.
        time += Time.deltaTime;

        // Past interval, time restarts and the direction flips. Example: with interval 4 and
        // targetAlpha 0.3, alpha is 0.15 at 2 s and starts falling from 0.3 after 4 s.
        if(time > interval)
        {
            time = 0.0f;
            fadingOut = !fadingOut;
        }
    }
	
}
