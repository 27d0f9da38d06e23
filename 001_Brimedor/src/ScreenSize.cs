/*
 * Polls the screen each frame and raises SizeChanged with the new width and height whenever either
 * differs from the last stored size.
 */
using System;

using JetBrains.Annotations;

using UnityEngine;

public class ScreenSize : Singleton<ScreenSize>
{
    /// <summary>
    /// Starts at zero, so the first Update raises SizeChanged for any nonzero screen.
    /// </summary>
    private Vector2 size;

    public event Action<Vector2> SizeChanged;

    [UsedImplicitly]
    protected void Update()
    {
        if ((int)size.x != Screen.width || (int)size.y != Screen.height)
        {
            size = new Vector2(Screen.width, Screen.height);
            if (SizeChanged != null)
            {
                SizeChanged(size);
            }
        }
    }
}
