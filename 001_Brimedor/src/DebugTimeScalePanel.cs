/*
 * Shows Time.timeScale each frame and passes increase and decrease requests to DebugTimeScale's
 * shared step.
 */
using UnityEngine;

public class DebugTimeScalePanel : MonoBehaviour {

    [SerializeField]
    private FloatLabel label;

    private void OnIncrease() {
        DebugTimeScale.Inc();
    }
    private void OnDecrease() {
        DebugTimeScale.Dec();
    }

    private void Update() {
        label.Value = Time.timeScale;
    }
}
