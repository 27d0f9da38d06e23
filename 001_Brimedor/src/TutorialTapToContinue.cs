/*
 * A MonoBehaviour whose Start and Update are empty, so it has no effect.
 */
using UnityEngine;

public class TutorialTapToContinue : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
