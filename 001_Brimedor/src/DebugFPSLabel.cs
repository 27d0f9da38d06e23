/*
 * On-screen label showing the average frame rate over short real-time windows together with the
 * last frame's duration in milliseconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugFPSLabel : MonoBehaviour {
    [SerializeField]
    private float updateInterval = 0.2F;

    [SerializeField]
    private Text label;

    private int frames;
    private float lastInterval;
    private float fps;

    private void Start() {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    private void Reset() {
        label = GetComponent<Text>();
    }

    private void Update() {
        if (label == null) {
            return;
        }
        
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        // Averages over windows of updateInterval real seconds, unaffected by timeScale: 12 frames
        // over 0.2 s give 60 FPS.
        if (timeNow > lastInterval + updateInterval) {
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }

        label.text = string.Format("FPS Average:\t{0:00.0}\nDeltaTime:\t{1:0}ms ", fps, Time.deltaTime * 1000);
    }
}
