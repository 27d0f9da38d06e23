/*
 * Moves this rect sideways in proportion to a target rect to create a parallax effect, using a
 * ratio that is fixed once in Start.
 */
using UnityEngine;

public class ParallaxOffset : MonoBehaviour
{
    [SerializeField]
    private RectTransform targetRect;

    private RectTransform thisRect;

    private float scale;

    private void Start()
    {
        thisRect = GetComponent<RectTransform>();
        if (thisRect != null && targetRect != null)
        {
            float width = targetRect.rect.width;
            float thisWidth = thisRect.rect.width;
            float offset = ScreenHelper.AspectRatio * thisRect.rect.height;
            // E.g. a target width of 2000, an own width of 1500 and an offset of 1000 give a scale
            // of 0.5.
            scale = (thisWidth - offset) / (width - offset);
        }
    }

    private void Update()
    {
        if (thisRect != null && targetRect != null)
        {
            float newOffsetX = targetRect.localPosition.x * scale;
            // Own x becomes target x times (scale - 1), e.g. a target at -400 with scale 0.5 puts
            // this rect at 200; y is kept and z is forced to 0.
            float thisOffsetX = newOffsetX - targetRect.localPosition.x;
            thisRect.localPosition = new Vector3(thisOffsetX, thisRect.localPosition.y, 0);
        }
    }
}
