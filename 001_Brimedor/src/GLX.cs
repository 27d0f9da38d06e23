/*
 * Draws textured quads in screen pixels through the immediate-mode GL API. A Rect given with a
 * top-left origin is turned into four corners with a bottom-up y, and DrawQuad then emits them
 * once per material pass. A texture coordinate is sent per corner, plus optional extra sets for
 * more texture units. The corner and UV buffers are static and shared, so each RectToQuad call or
 * source-rect DrawRect overwrites the last one's result. Call from a render callback where
 * Camera.current is set.
 */
using UnityEngine;

public static class GLX
{
    /// <summary>
    /// One UV set per extra texture unit, indexed by corner, so UV needs at least as many entries
    /// as the quad has corners.
    /// </summary>
    public struct MultiTexCoord
    {
        public Vector2[] UV;
        public MultiTexCoord(Vector2[] uv)
        {
            UV = uv;
        }

        /// <summary>
        /// Every element gets the same DefaultUV array reference, so writing into one element's UV
        /// changes all of them and DefaultUV itself.
        /// </summary>
        public static MultiTexCoord[] CreateDefault(int length)
        {
            var ret = new MultiTexCoord[length];
            for (var index = 0; index < length; index++)
            {
                ret[index].UV = DefaultUV;
            }
            return ret;
        }
    }

    /// <summary>
    /// Depth used for every vertex; LoadPixelMatrix makes drawing flat, so only x and y matter.
    /// </summary>
    private const float z = 0;

    /// <summary>
    /// Corner order bottom-left, top-left, top-right, bottom-right, matching the order RectToQuad
    /// emits, so the whole texture maps onto the rect.
    /// </summary>
    public static readonly Vector2[] DefaultUV = new[] {
        Vector2.zero,
        Vector2.up,
        Vector2.one,
        Vector2.right
    };

    /// <summary>
    /// Reused buffers; a result stays valid only until the next call that fills the same buffer.
    /// </summary>
    private static Vector2[] staticQuad = new Vector2[4];
    private static Vector2[] staticUV = new Vector2[4];

    private static Vector2[] RectToQuad(Rect rect)
    {
        var cam = Camera.current;
        // Flips y to the GL pixel space, whose origin is bottom-left; e.g. pixelHeight 600, rect y
        // 100, height 50 gives bottom 450 and top 500.
        staticQuad[0] = new Vector2(rect.x, cam.pixelHeight - rect.y - rect.height);
        staticQuad[1] = new Vector2(rect.x, cam.pixelHeight - rect.y);
        staticQuad[2] = new Vector2(rect.x + rect.width, cam.pixelHeight - rect.y);
        staticQuad[3] = new Vector2(rect.x + rect.width, cam.pixelHeight - rect.y - rect.height);

        return staticQuad;
    }

    /// <summary>
    /// texCoord and each multiTexCoord UV are read by corner index, so they must be at least
    /// quad.Length long; a null texture keeps whatever _MainTex the material already has.
    /// </summary>
    public static void DrawQuad(Vector2[] quad, Vector2[] texCoord, MultiTexCoord[] multiTexCoord, Texture texture, Material material)
    {
        GL.PushMatrix();
        GL.LoadPixelMatrix();
        if (texture != null)
            material.SetTexture("_MainTex", texture);
        // Multi-pass materials redraw the same quad once per pass, each after SetPass.
        for (var p = 0; p < material.passCount; p++)
        {
            material.SetPass(p);
            GL.Begin(GL.QUADS);
            for (var i = 0; i < quad.Length; i++)
            {
                if (texCoord != null)
                    GL.TexCoord2(texCoord[i].x, texCoord[i].y);
                if (multiTexCoord != null)
                {
                    for (var m = 0; m < multiTexCoord.Length; m++)
                    {
                        // m is the texture unit, so the i-th MultiTexCoord feeds unit m.
                        GL.MultiTexCoord2(m, multiTexCoord[m].UV[i].x, multiTexCoord[m].UV[i].y);
                    }

                }
                GL.Vertex3(quad[i].x, quad[i].y, z);
            }
            GL.End();
        }
        GL.PopMatrix();
    }

    public static void DrawRect(Rect screenRect, Texture texture, Material material)
    {
        DrawQuad(RectToQuad(screenRect), DefaultUV, null, texture, material);
    }

    public static void DrawRect(Rect screenRect, Rect sourceRect, Texture texture, Material material)
    {
        // sourceRect is in UV space (0..1), laid out in the same corner order as DefaultUV to draw
        // only part of the texture.
        staticUV[0] = new Vector2(sourceRect.x, sourceRect.y);
        staticUV[1] = new Vector2(sourceRect.x, sourceRect.y + sourceRect.height);
        staticUV[2] = new Vector2(sourceRect.x + sourceRect.width, sourceRect.y + sourceRect.height);
        staticUV[3] = new Vector2(sourceRect.x + sourceRect.width, sourceRect.y);

        DrawQuad(RectToQuad(screenRect), staticUV, null, texture, material);
    }

    public static void DrawRect(Rect screenRect, float angle, Texture texture, Material material)
    {
        var quad = RectToQuad(screenRect);
        var textureCenter = screenRect.center;
        // The rect centre is moved to the same bottom-up y as the corners, so rotation pivots
        // about the rect's visual centre.
        var pivotPoint = new Vector2(textureCenter.x, Screen.height - textureCenter.y);

        for (var i = 0; i < quad.Length; i++)
        {
            // Rotates the shared staticQuad in place before drawing.
            quad[i] = Vector2Helper.RotateAround(quad[i], pivotPoint, angle);
        }
        DrawQuad(quad, DefaultUV, null, texture, material);
    }
}
