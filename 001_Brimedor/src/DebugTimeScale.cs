/*
 * Debug control that steps Time.timeScale through a fixed table; the slider and the static Inc and
 * Dec share one static index, so every instance and caller moves the same setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTimeScale : MonoBehaviour {
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Text text;
    /// <summary>
    /// Index 4 points at 1, normal speed; Time.timeScale is only changed once a step is applied.
    /// </summary>
    static private int stepIndex = 4;
    public static readonly float[] Steps = {0.05f, 0.1f, 0.25f, 0.5f, 1, 1.5f, 2, 5, 10, 20, 40, 80, 100};
    
    public void OnEnable() {
        slider.minValue = 0;
        slider.maxValue = Steps.Length - 1;
        slider.wholeNumbers = true;
        slider.value = stepIndex;
        slider.onValueChanged.AddListener(UpdateTimeScale);
    }

    private void UpdateTimeScale(float value) {
        stepIndex = (int) value;
        UpdateTimescale();

        if (text != null) {
            text.text = string.Format("{0}", Time.timeScale);
        }
    }

    public static void Inc() {
        // Clamped to the table ends: from index 12, at 100x, Inc stays there; Dec stops at 0, at
        // 0.05x. Neither updates the slider or text.
        stepIndex = Mathf.Min(stepIndex + 1, Steps.Length - 1);

        UpdateTimescale();
    }

    public static void Dec() {
        stepIndex = Mathf.Max(stepIndex - 1, 0);

        UpdateTimescale();
    }

    private static void UpdateTimescale() {
        Time.timeScale = Steps[stepIndex];
    }
}
