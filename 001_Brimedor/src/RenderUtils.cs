/*
 * Static helpers that apply one visual setting to many renderers, cameras, canvas groups or IAlpha
 * objects. The GameObject helpers gather the Renderer components on the object and its active
 * children, skip and log null entries or missing materials, and set a shader value or a color on
 * each material. The SetAlpha overloads replace only an alpha channel or alpha property and leave
 * the other values untouched. Null entries are logged and skipped, so one bad entry does not stop
 * the rest.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public static class RenderUtils
{
    /// <summary>
    /// Shader property names: SetDecolor and SetOverbright write DeColorProp and OverbrightProp
    /// through Material.SetFloat.
    /// </summary>
    public const string BlinkProp = "_Blink";

    public const string OverbrightProp = "_Overbright";

    public const string DeColorProp = "_Decolor";

    public const string ColorProp = "_Color";

    /// <summary>
    /// Enables or disables each renderer it finds, so a hierarchy can be hidden or shown without
    /// changing the GameObjects' active state.
    /// </summary>
    public static void ToggleRenderers(GameObject gameObject, bool status)
    {
        if (gameObject == null)
        {
            Log.ErrorNullRef("Render", "gameobject in SetOverbright");
            return;
        }

        // Called without includeInactive, so renderers on inactive children are not returned and
        // keep their current enabled state.
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        if (renders == null)
        {
            Log.ErrorNullRef("Render", "renders on " + gameObject, gameObject);
            return;
        }

        for (int i = 0; i < renders.Length; i++)
        {
            Renderer render = renders[i];
            if (render == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "] on " + gameObject, gameObject);
                continue;
            }

            render.enabled = status;
        }
    }

    public static void SetDecolor(GameObject gameObject, float decolor)
    {
        if (gameObject == null)
        {
            Log.ErrorNullRef("Render", "gameobject in SetOverbright");
            return;
        }

        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        if (renders == null)
        {
            Log.ErrorNullRef("Render", "renders on " + gameObject, gameObject);
            return;
        }

        for (int i = 0; i < renders.Length; i++)
        {
            Renderer render = renders[i];
            if (render == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "] on " + gameObject, gameObject);
                continue;
            }

            // Renderers with no material slots are skipped before render.material is read.
            if (render.materials.Length <= 0)
            {
                continue;
            }

            Material material = render.material;
            if (material == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "].material", render);
                continue;
            }

            // The value is passed through as given; no clamping happens here.
            material.SetFloat(DeColorProp, decolor);
        }
    }

    /// <summary>
    /// Same traversal as SetDecolor, but it writes OverbrightProp.
    /// </summary>
    public static void SetOverbright(GameObject gameObject, float overbright)
    {
        if (gameObject == null)
        {
            Log.ErrorNullRef("Render", "gameobject in SetOverbright");
            return;
        }

        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        if (renders == null)
        {
            Log.ErrorNullRef("Render", "renders on " + gameObject, gameObject);
            return;
        }

        for (int i = 0; i < renders.Length; i++)
        {
            Renderer render = renders[i];
            if (render == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "] on " + gameObject, gameObject);
                continue;
            }

            if (render.materials.Length <= 0)
            {
                continue;
            }

            Material material = render.material;
            if (material == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "].material", render);
                continue;
            }

            material.SetFloat(OverbrightProp, overbright);
        }
    }

    /// <summary>
    /// Same traversal, but it replaces the whole material color, alpha included.
    /// </summary>
    public static void SetColor(GameObject gameObject, Color color)
    {
        if (gameObject == null)
        {
            Log.ErrorNullRef("Render", "gameobject");
            return;
        }

        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        if (renders == null)
        {
            Log.ErrorNullRef("Render", "renders on " + gameObject, gameObject);
            return;
        }

        for (int i = 0; i < renders.Length; i++)
        {
            Renderer render = renders[i];
            if (render == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "] on " + gameObject, gameObject);
                continue;
            }

            if (render.materials.Length <= 0)
            {
                continue;
            }

            Material material = render.material;
            if (material == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "].material", render);
                continue;
            }

            material.color = color;
        }
    }

    /// <summary>
    /// Applies the single-renderer overload to each entry; null entries are logged inside that
    /// overload.
    /// </summary>
    public static void SetAlpha(List<Renderer> renders, float alpha)
    {
        if (renders == null)
        {
            Log.ErrorNullRef("Render", "renders");
            return;
        }

        for (int i = 0; i < renders.Count; i++)
        {
            Renderer rend = renders[i];
            SetAlpha(rend, alpha);
        }
    }
    
    public static void SetAlpha(Renderer rend, float alpha)
    {
        if (rend == null)
        {
            Log.ErrorNullRef("Render", "render");
            return;
        }
        
        if (rend.materials.Length <= 0)
        {
            return;
        }

        Material material = rend.material;
        if (material == null)
        {
            Log.ErrorNullRef("Render", "render.material", rend);
            return;
        }

        // Keeps RGB and replaces only alpha, e.g. (1, 0.5, 0, 1) with alpha 0.3 becomes (1, 0.5,
        // 0, 0.3).
        Color col = material.color;
        material.color = new Color(col.r, col.g, col.b, alpha);
    }

    /// <summary>
    /// Sets the Alpha property of each non-null entry; the list itself must not be null.
    /// </summary>
    public static void SetAlpha(List<IAlpha> renders, float alpha)
    {
        for (int i = 0; i < renders.Count; i++)
        {
            IAlpha ialpha = renders[i];
            if (ialpha == null)
            {
                Log.ErrorNullRef("Render", "renders[" + i + "] in SetAlpha " + alpha);
                continue;
            }

            ialpha.Alpha = alpha;
        }
    }

    /// <summary>
    /// Same pattern for CanvasGroup.alpha; the list itself must not be null.
    /// </summary>
    public static void SetAlpha(List<CanvasGroup> canvasGroups, float alpha)
    {
        for (int i = 0; i < canvasGroups.Count; i++)
        {
            CanvasGroup canvasGroup = canvasGroups[i];
            if (canvasGroup == null)
            {
                Log.ErrorNullRef("Render", "canvasGroup[" + i + "] in SetAlpha " + alpha);
                continue;
            }

            canvasGroup.alpha = alpha;
        }
    }

    /// <summary>
    /// Changes only the alpha of each camera's background color; a null list is logged and ignored.
    /// </summary>
    public static void SetAlpha(List<Camera> cameras, float alpha)
    {
        if (cameras == null)
        {
            Log.ErrorNullRef("Render", "cameras");
            return;
        }
        
        for (int i = 0; i < cameras.Count; i++)
        {
            Camera camera = cameras[i];
            if (camera == null)
            {
                Log.ErrorNullRef("Render", "cameras[" + i + "]");
                continue;
            }

            Color col = camera.backgroundColor;
            camera.backgroundColor = new Color(col.r, col.g, col.b, alpha);
        }
    }
}
