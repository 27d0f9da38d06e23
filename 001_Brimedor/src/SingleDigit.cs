/*
 * Sizes a digit image to its sprite's native size times a scale and copies that size into the
 * layout element's minimums.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleDigit : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private LayoutElement layoutElement;

    [SerializeField]
    private RectTransform rectTransform;
    
    [HideInInspector, SerializeField]
    private float scale;
    public float Scale
    {
        get
        {
            return this.scale;
        }
        set
        {
            this.scale = value;

            if (this.image != null)
            {
                // Resetting to native size first keeps the scale from compounding. Example: a
                // 20×30 sprite at scale 2 becomes 40×60 on every set, not 80×120 on the second.
                this.image.SetNativeSize();

                Vector2 scaledSize = this.rectTransform.sizeDelta * this.scale;
                this.rectTransform.sizeDelta = scaledSize;

                if (this.layoutElement != null && this.rectTransform != null)
                {
                    this.layoutElement.minWidth = this.rectTransform.sizeDelta.x;
                    this.layoutElement.minHeight = this.rectTransform.sizeDelta.y;
                }
            }
        }
    }

    private void Reset()
    {
        this.image = GetComponent<Image>();
        this.layoutElement = GetComponent<LayoutElement>();
        this.rectTransform = GetComponent<RectTransform>();

        // Unity calls Reset when the component is added or reset in the editor, so the references
        // come from the same object and size is applied at scale 1.
        this.Scale = 1;
    }
}
