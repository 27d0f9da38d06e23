/*
 * Sways the object sideways around its starting local position along a sine wave. Each frame it
 * resets to the start and translates by sin(Phase + time × TimeScale) × OffsetScale along its
 * local x axis.
 */
using UnityEngine;

internal class WaterAnimation : MonoBehaviour
{
	public float Phase;

	public float OffsetScale = 1f;

	public float TimeScale = 1f;

	private float time;

	private Vector3 startPos;

	public void Start()
	{
		time = 0f;
		startPos = base.transform.localPosition;
	}

	public void Update()
	{
		time += Time.deltaTime;
		base.transform.localPosition = startPos;
		float sway = Mathf.Sin(Phase + time * TimeScale);
		base.transform.Translate(sway * OffsetScale, 0f, 0f);
	}
}
