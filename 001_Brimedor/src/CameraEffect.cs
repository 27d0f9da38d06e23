/*
 * Moves a camera transform for screen effects. Timed pans are eased by smoothstep in the pausable
 * update, shakes jitter randomly around the layout's camera origin, and coroutine moves focus on a
 * point or an object. PanTo stores the start, end and timing that PausableUpdate reads each frame
 * until the pan ends. Shake and focus run as coroutines that set the position directly.
 */
using System.Collections;
using UnityEngine;

public class CameraEffect : PausableSingleton<CameraEffect>
{
    [SerializeField]
    private Transform camTransform;

    private Vector3 fromPos, toPos;
    private float startTime;
    private float duration;

    private bool isEffectActive;
    [SerializeField]
    private float cameraShakeRadius = 0.15f;
    [SerializeField]
    private float cameraShakeFrequency = 0.05f;

    /// <summary>
    /// Cubic ease 3x²−2x³ for x in 0..1: 0.25 gives 0.15625 and 0.5 gives 0.5, so motion starts and
    /// ends slowly.
    /// </summary>
    private float smoothStep(float x)
    {
        return x * x * (3 - 2 * x);
    }

    protected override void PausableUpdate()
    {
        if (isEffectActive)
        {
            // A zero duration counts as finished at once. Example: duration 2 with 1 second
            // elapsed gives 0.5.
            float normalizeTime = duration > 0
                ? (Time.time - startTime) / duration
                : 1;

            if (normalizeTime < 1f)
            {
                float f = smoothStep(normalizeTime);
                camTransform.position = Vector3.Lerp(fromPos, toPos, f);
            }
            else
            {
                // Snaps to the exact destination so the easing leaves no small offset, then ends
                // the pan.
                camTransform.position = toPos;
                isEffectActive = false;
            }
        }
    }

    public void ShowPlayArea(float duration = 0f)
    {
        PanTo(Singleton<Layout>.Instance.CameraOrigin, duration);
    }

	/// <summary>
	/// Uses Vector3 equality, so only a position at or within Unity's tiny tolerance of the origin
	/// reads true.
	/// </summary>
	public bool IsShowPlayArea { get { return camTransform.position == Singleton<Layout>.Instance.CameraOrigin; } }

    public void PanTo(Vector3 destination, float dur)
    {
        if (dur > 0)
        {
            fromPos = camTransform.position;
            toPos = destination;
            startTime = Time.time;

            duration = dur;
            isEffectActive = true;
        }
        else
        {
            camTransform.position = destination;
        }
    }

    public void Shake(float shakeDuration)
    {
        StartPausableCoroutine(DoShake(shakeDuration));
    }

    IEnumerator DoShake(float shakeDuration)
    {
        // Shakes around the layout origin rather than the current position, and finishes back on
        // it.
        var initPosition = (Vector2)Singleton<Layout>.Instance.CameraOrigin;

        float time = 0f;
        while (time < shakeDuration)
        {
            camTransform.SetXY(initPosition + Random.insideUnitCircle * cameraShakeRadius);

            // Advances by the frequency rather than real elapsed time, so a shake of 0.3 with
            // frequency 0.05 gives about six offsets.
            time += cameraShakeFrequency;
            yield return WaitForSeconds(cameraShakeFrequency);
        }

        camTransform.SetXY(initPosition);
    }

    /// <summary>
    /// Eases x and y separately toward the point shifted one unit right, keeping z. No position is
    /// set after the loop, so the camera rests on the last eased step.
    /// </summary>
    public IEnumerator FocusOn(Vector2 position, float focusDuration)
    {
        var fromPos = camTransform.position;
        var toPos = position + Vector2.right;

        float time = 0f;
        while (time < focusDuration)
        {
            float t = time / focusDuration;
            camTransform.position = new Vector3(
                Mathf.SmoothStep(fromPos.x, toPos.x, t),
                Mathf.SmoothStep(fromPos.y, toPos.y, t),
                fromPos.z);
            time += Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// Focuses on the object's x and keeps the main camera's current height. A null object logs a
    /// warning and yields one frame.
    /// </summary>
    public IEnumerator FocusOn(GameObject reasonObject, float focusDuration)
    {
        if (reasonObject == null)
        {
            Log.WarnNullRef("Effects", "reasonObject", this);
            yield return null;// fallback
        }
        else
        {
            var reasonPosition = reasonObject.transform.position;
            var focusPosition = new Vector2(reasonPosition.x, Camera.main.transform.position.y);
            yield return FocusOn(focusPosition, focusDuration);
        }
    }
}
