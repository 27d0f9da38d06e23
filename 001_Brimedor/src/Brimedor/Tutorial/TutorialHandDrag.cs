/*
 * Shows a looping tutorial hand that drags from a start point to an end point, with an arrow
 * stretched between the two. Show maps both points through their own cameras into the tutorial
 * camera. It sizes and rotates the arrow, turns the content on and starts a timer. LateUpdate then
 * uses that timer to cycle through phases: hold at the start, move along the motion curve, hold at
 * the end with the animator's End flag, then restart. Hide clears the stored points and cameras,
 * and stops the timer when the content was visible.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialHandDrag : Singleton<TutorialHandDrag>
	{
		[SerializeField] private Transform debugTransformStart;
		[SerializeField] private Camera debugCameraStart;
		[SerializeField] private Transform debugTransformEnd;
		[SerializeField] private Camera debugCameraEnd;

		[SerializeField] private Camera tutorialCamera;
		[SerializeField] private ContentPanel content;
		[SerializeField] private RectTransform canvas;
		[SerializeField] private RectTransform arrow;
		[SerializeField] private Transform hand;
		[SerializeField] private Animator animator;
		[SerializeField] private float timeAtStart;
		[SerializeField] private float timeAtEnd;
		[SerializeField] private AnimationCurve motion;
		[SerializeField] private float speed;


		private float travelTime;
		/// <summary>
		/// A negative value means no drag is running, and LateUpdate does nothing.
		/// </summary>
		private float startTime = -1;

		public Vector3 StartPosition { get; set; }
		public Vector3 StartViewPoint { get; set; }
		public Vector3 EndPosition { get; set; }
		public Vector3 EndViewPoint { get; set; }


		public Camera StartCamera { get; set; }
		public Camera EndCamera { get; set; }


		protected override void Initialize()
		{
			base.Initialize();
			Hide();
		}

		public void Start()
		{
		}

		public void Show(Transform startPosition, Vector3 endPosition, Camera startCamera, Camera endCamera)
		{
			Show(startPosition.position, endPosition, startCamera, endCamera);
		}

		public void Show(Vector3 startPosition, Vector3 endPosition, Camera startCamera, Camera endCamera)
		{
			ComputeRelativePositions(startPosition, endPosition, startCamera, endCamera);

			// Places the hand at the start at once, so the first shown frame already has it there.
			UpdatePosition(hand, StartPosition);

			UpdateArrowPosition();

			UpdateArrowRotation();

			content.SetActive(true);

			// The distance is measured in viewport units, because depth was zeroed. So speed is
			// viewport units per second: a distance of 0.5 at speed 0.25 gives a travelTime of 2
			// seconds.
			var distance = Vector3.Distance(StartViewPoint, EndViewPoint);

			startTime = Time.time;

			travelTime = distance / speed;
		}

		/// <summary>
		/// Maps each world point through its own camera into viewport space, drops the depth to
		/// zero, then re-projects it through the tutorial camera. With a null camera the point is
		/// kept as given and its view point is taken through the tutorial camera.
		/// </summary>
		private void ComputeRelativePositions(Vector3 startPosition, Vector3 endPosition, Camera startCamera, Camera endCamera)
		{
			StartCamera = startCamera;
			EndCamera = endCamera;
			if(startCamera != null)
			{
				StartViewPoint = startCamera.WorldToViewportPoint(startPosition);
				StartViewPoint = new Vector3(StartViewPoint.x, StartViewPoint.y, 0);
				startPosition = tutorialCamera.ViewportToWorldPoint(StartViewPoint);
			}
			else
			{
				StartViewPoint = tutorialCamera.WorldToViewportPoint(startPosition);
				StartViewPoint = new Vector3(StartViewPoint.x, StartViewPoint.y, 0);
			}
			if(endCamera != null)
			{
				EndViewPoint = endCamera.WorldToViewportPoint(endPosition);
				EndViewPoint = new Vector3(EndViewPoint.x, EndViewPoint.y, 0);
				endPosition = tutorialCamera.ViewportToWorldPoint(EndViewPoint);
			}
			else
			{
				EndViewPoint = tutorialCamera.WorldToViewportPoint(endPosition);
				EndViewPoint = new Vector3(EndViewPoint.x, EndViewPoint.y, 0);
			}
			StartPosition = startPosition;
			EndPosition = endPosition;
		}

		[UsedImplicitly]
		public void LateUpdate()
		{
			if (startTime < 0)
			{
				return;
			}
			float now = Time.time;
			// One cycle lasts timeAtStart + travelTime + timeAtEnd. With 0.5, 2 and 1 this means
			// holding for 0–0.5 s, moving for 0.5–2.5 s, holding at the end for 2.5–3.5 s, and
			// restarting after 3.5 s by moving startTime to now.
			if (now > startTime + timeAtStart + timeAtEnd + travelTime)
			{
				startTime = Time.time;
			}
			else if (now < startTime + timeAtStart)
			{
				UpdatePosition(hand, StartPosition);
				animator.SetBool("Start", true);
				animator.SetBool("End", false);
			}
			else if (now > startTime + timeAtStart + travelTime)
			{
				animator.SetBool("Start", false);
				animator.SetBool("End", true);
			}
			else
			{
				var a = StartViewPoint;
				var b = EndViewPoint;

				// The stored view points are re-projected every frame, so the path follows the
				// tutorial camera if it moves.
				a = tutorialCamera.ViewportToWorldPoint(a);
				b = tutorialCamera.ViewportToWorldPoint(b);

				var span = now - (startTime + timeAtStart);
				// t runs from 0 to 1 across the move phase, and the motion curve remaps it to
				// shape the easing.
				var t = span / travelTime;
				var pos = Vector3.Lerp(a, b, motion.Evaluate(t));

				UpdatePosition(hand, pos);
			}
		}

		private void UpdateArrowPosition()
		{
			var a = StartViewPoint;
			var b = EndViewPoint;

			// Converts viewport coordinates (0..1) to coordinates centred on the canvas. For
			// example, x 0.75 on a canvas 1000 wide gives 750 - 500 = 250.
			a = new Vector3(
				a.x * canvas.sizeDelta.x - canvas.sizeDelta.x * 0.5f,
				a.y * canvas.sizeDelta.y - canvas.sizeDelta.y * 0.5f);
			b = new Vector3(
				b.x * canvas.sizeDelta.x - canvas.sizeDelta.x * 0.5f,
				b.y * canvas.sizeDelta.y - canvas.sizeDelta.y * 0.5f);

			var distance = Vector2.Distance(a, b);
			// The arrow's width is the on-canvas distance, capped at 1500. Its height is kept.
			arrow.sizeDelta = new Vector2(Mathf.Min(1500, distance), arrow.sizeDelta.y);
		}

		private void UpdateArrowRotation()
		{
			var b = EndPosition;
			var a = StartPosition;

			var deltaX = b.x - a.x;
			var deltaY = b.y - a.y;

			// The angle is in degrees from the start to the end in the world XY plane. Start (0,0)
			// and end (0,1) give 90. The arrow is anchored at the end point.
			var direction = (Mathf.Atan2(deltaY, deltaX) * 180) / Mathf.PI;

			UpdatePosition(arrow, EndPosition);
			arrow.localEulerAngles = new Vector3(0, 0, direction);
		}

		/// <summary>
		/// Sets the world position, then zeroes only the local z. The object keeps its x and y but
		/// lies flat on its parent's plane.
		/// </summary>
		private static void UpdatePosition(Transform t, Vector3 position)
		{
			t.position = position;
			position = t.localPosition;
			t.localPosition = new Vector3(position.x, position.y, 0);
		}

		/// <summary>
		/// Hides this instance.
		/// </summary>
		public void Hide()
		{
			StartPosition = Vector3.zero;
			EndPosition = Vector3.zero;
			StartCamera = null;
			EndCamera = null;
			// Positions and cameras are cleared on every call. The content and the timer are only
			// reset when the content was active.
			if(!content.IsActive)
			{
				return;
			}
			content.SetActive(false);
			startTime = -1;
	}
}
}
