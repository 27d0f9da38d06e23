/*
 * Tints an image with a gradient colour sampled at a fill value, re-evaluated every LateUpdate and
 * also in edit mode.
 */
namespace Brimedor.UI {

using System;
using UI;
using UnityEngine;

[ExecuteInEditMode]
public class ImageFillColor : BehaviourExt {

    [SerializeField]
    private UnityEngine.UI.Image imageToColor;

    [SerializeField]
    private UnityEngine.UI.Image fillImage;

	[SerializeField]
	private UnityEngine.UI.Slider slider;

    [SerializeField]
    private Gradient gradient;

    /// <summary>
    /// Starts at -1, so the first call with any other value paints the colour; later calls repaint
    /// only when the value changes.
    /// </summary>
    private float previousFillAmount = -1;

    public void Reset() {
        imageToColor = GetComponentInChildren<UnityEngine.UI.Image>();
        fillImage = GetComponentInChildren<UnityEngine.UI.Image>();
    }

    public void Start() {
        UpdateLayout();
    }

	private new void UpdateLayout() {
		float fill = 0f;
        if ( (bool)fillImage ) {
			fill = fillImage.fillAmount;
		}
		// Checked after the fill image, so when a slider is assigned its value wins.
		if ( (bool)slider ) {
			fill = slider.value;
		}
		UpdateLayout( fill );
	}

	public void UpdateLayout( float value ) {
        if (imageToColor != null && Math.Abs(previousFillAmount - value) > Mathf.Epsilon) {
            imageToColor.color = gradient.Evaluate(value);
            previousFillAmount = value;
        }
    }

    public void LateUpdate() {
        UpdateLayout();
    }
	
}
}
