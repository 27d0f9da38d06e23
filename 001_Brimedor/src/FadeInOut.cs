/*
 * Fades the alpha of child materials that have a _Color property, either in or out, when the
 * component is enabled. Awake collects per-renderer material instances and, for a fade-in, zeroes
 * their alpha. OnEnable starts a pausable coroutine that waits Delay and then interpolates alpha
 * over FadingLength. A finished fade-in sets alpha to 1 and disables the component. A finished
 * fade-out either puts the object back in the pool under Prefab, or destroys the materials and
 * then Root or this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

using System;
public class FadeInOut : PausableCoroutineBehaviour
{
    public bool FadeIn;
    public float Delay = 0.0f;

    [System.NonSerialized]
    private GameObject prefab;

    public GameObject Prefab 
    {
        get
        { 
            return prefab;
        }
        set 
        { 
            prefab = value;
        }
    }

    private Color cachedColor;

    private List<Material> materials = new List<Material>();

    public GameObject Root; 
    public float FadingLength = 0.1f;

    [SerializeField]
    private bool pool;

    public override void Awake()
    {
        base.Awake();
        materials.Clear();
        var renderers = GetComponentsInChildren<Renderer>();
        for (int iRender = 0; iRender < renderers.Length; iRender++ )
        {
            Renderer rend = renderers[iRender];
            if ( null == rend )
            {
                Log.ErrorNullRef("VisualEffect", "renderers["+iRender+"]", this);
                continue;
            }

            // sharedMaterial is checked first, so renderers without _Color never get an instanced
            // material copy from rend.material.
            Material sharedMaterial = rend.sharedMaterial;
            if(null == sharedMaterial)
            {
                continue;
            }

            if(!sharedMaterial.HasProperty("_Color"))
            {
                continue;
            }
            var mat = rend.material;
            if(null == mat)
            {
                Log.ErrorNullRef("VisualEffect", "material", rend);
                continue;
            }

            // Starting transparent stops a fade-in from showing at full alpha before the first
            // update.
            if(FadeIn)
            {
                Color c = mat.color;
                c.a = 0.0f;
                mat.color = c;
            }
            materials.Add(mat);
        }
    }

    public void OnEnable()
    {
        StartPausableCoroutine(DoFade());
    }

    IEnumerator DoFade()
    {
        float time = 0;
        // Delay is measured by adding Time.deltaTime each frame.
        while (time < Delay)
        {
            time += Time.deltaTime;
            yield return null;
        }

        time = 0;
        // Alpha is written before time advances, so the loop never quite reaches the end value.
        // The code after the loop finishes the fade.
        while (time < FadingLength)
        {
            for (int iMaterial = 0; iMaterial < materials.Count; iMaterial++ )
            {
                Material material = materials[iMaterial];
                if (material != null)
                {
                    Color color = material.color;
                    // Example: with FadingLength 0.5 and time 0.2, alpha is 0.4 when fading in and
                    // 0.6 when fading out.
                    if (FadeIn)
                    {
                        color.a = Mathf.Lerp(0, 1.0f, time / FadingLength);
                    }
                    else
                    {
                        color.a = Mathf.Lerp(1.0f, 0, time / FadingLength);
                    }
                    material.color = color;
                }
            }
            time += Time.deltaTime;
            yield return null;
        }

        if (FadeIn)
        {
            SetAllMaterialAlphas(1.0f);
            enabled = false;
        }
        else
        {
            // Pooling needs both the pool flag and a Prefab key. Otherwise the instanced materials
            // are destroyed explicitly, because they outlive the object they came from.
            if (pool && Prefab != null)
            {
                PutInPool();
            }
            else
            {
                int iMaterial = 0;
                while (iMaterial < materials.Count)
                {
                    PoolService.Destroy(materials[iMaterial]);

                    ++iMaterial;
                }
                PoolService.Destroy(Root ? Root : GameObject);
            }
        }
    }


    private void SetAllMaterialAlphas(float alpha)
    {
        for (int iMaterial = 0; iMaterial < materials.Count; iMaterial++ )
        {
            Material mtrl = materials[iMaterial];
            Color color = mtrl.color;
            color.a = alpha;
            mtrl.color = color;
        }
    }

    public void PutInPool()
    {
        // Alpha goes back to 1 after pooling, so a reused instance starts visible.
        PoolService.Put(Prefab, GameObject);
        SetAllMaterialAlphas(1);
    }

    public void OnDestroy()
    {
        if(pool)
        {
        }
    }
}
