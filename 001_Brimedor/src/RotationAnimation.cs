/*
 * Spins the transform from startRotation at rotationPerSec Euler degrees per second, advancing
 * only while PausableUpdate runs.
 */
using UnityEngine;

public class RotationAnimation : PausableBehaviour
{
    [SerializeField]
    private Vector3 startRotation;
    [SerializeField]
    private Vector3 rotationPerSec;

    private float elapsedTime;
    private void Start()
    {
    }

    protected override void PausableUpdate()
    {
        elapsedTime += Time.deltaTime;
        // Rebuilt from the total each frame, so the angle does not drift.
        transform.localRotation = Quaternion.Euler(startRotation + elapsedTime * rotationPerSec);
    }
}
