using UnityEngine;

/// <summary>
/// The background is centred on the camera, and its height is the vertical world span times
/// BackgroundScale.
/// </summary>
public class Cutscene : MonoBehaviour 
{
    private const float BackgroundAspectRatio = 16f/9f;

	public float Duration;
	public Transform Background;
	public float BackgroundScale;
	
	public void Start()
	{
		// Set background position
		Background.transform.SetXY(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0.0f)));
		
		// Set scale for background - we assume that it fills the whole screen vertically
        var topLeftWorldPoint = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 1));
		var bottomRightWorldPoint = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 1));
		var height = (bottomRightWorldPoint.y - topLeftWorldPoint.y) * BackgroundScale;
		// The width follows a 16:9 aspect. For example, a height of 10 gives a width of 17.78.
		var width = height * BackgroundAspectRatio;
		
		// Height is placed on the z scale, which suits a quad lying in the XZ plane.
		Background.transform.localScale = new Vector3(width, 1, height);
	}
}
