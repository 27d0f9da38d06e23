/*
 * Moves a copy of a given prefab once from a start point to an end point over the tutorial
 * content. It uses the same projection and timing as the drag hand, but has no arrow and no
 * animator. Show instantiates the prefab under the content panel, computes the positions, turns
 * the content on and starts the timer. LateUpdate holds the clone at the start, moves it along the
 * motion curve, and waits through the end hold. It then stops instead of looping. The clone and
 * the content stay visible until Hide destroys the clone and turns the content off.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialPrefabMove : Singleton<TutorialPrefabMove>
	{
		[SerializeField] private GameObject debugPrefab;
		[SerializeField] private Transform debugTransformStart;
		[SerializeField] private Camera debugCameraStart;
		[SerializeField] private Transform debugTransformEnd;
		[SerializeField] private Camera debugCameraEnd;

		[SerializeField] private Camera tutorialCamera;
		[SerializeField] private ContentPanel content;
		[SerializeField] private RectTransform canvas;
		[SerializeField] private float timeAtStart;
		[SerializeField] private float timeAtEnd;
		[SerializeField] private AnimationCurve motion;
		[SerializeField] private float speed;


		private float travelTime;
		/// <summary>
		/// A negative value means no move is running, and LateUpdate returns at once.
		/// </summary>
		private float startTime = -1;

		public Vector3 StartPosition { get; set; }
		public Vector3 StartViewPoint { get; set; }
		public Vector3 EndPosition { get; set; }
		public Vector3 EndViewPoint { get; set; }


		public Camera StartCamera { get; set; }
		public Camera EndCamera { get; set; }

		public Transform PrefabClone { get; set; }
		/// <summary>
		/// True from Show until the single run finishes or Hide is called.
		/// </summary>
		public bool IsActive { get; set; }

		protected override void Initialize()
		{
			base.Initialize();
			Hide();
		}

		[UsedImplicitly]
		public void Start()
		{
		}

		public void Show(GameObject prefab, Transform startPosition, Vector3 endPosition, Camera startCamera, Camera endCamera)
		{
			Show(prefab, startPosition.position, endPosition, startCamera, endCamera);
		}

		public void Show(GameObject prefab, Vector3 startPosition, Vector3 endPosition, Camera startCamera, Camera endCamera)
		{
			IsActive = true;
			var prefabClone = Instantiate(prefab);
			var t = prefabClone.transform;
			// The clone is parented under the panel's content object without keeping its world
			// position. Its scale is reset to 1 so the parent's scaling does not carry over.
			t.SetParent(content.Content.transform, false);
			t.localScale = Vector3.one;
			PrefabClone = t;
			// The positions must be computed before the clone is placed at StartPosition, which
			// this call fills in.
			ComputeRelativePositions(startPosition, endPosition, startCamera, endCamera);

			UpdatePosition(PrefabClone, StartPosition);

			content.SetActive(true);

			var distance = Vector3.Distance(StartViewPoint, EndViewPoint);

			startTime = Time.time;

			// travelTime is in seconds for a viewport-space distance. A distance of 0.4 at speed
			// 0.2 takes 2 seconds.
			travelTime = distance / speed;
		}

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
			// After timeAtStart + travelTime + timeAtEnd the run ends. The clone is left where it
			// was last placed, and the content stays on.
			if (now > startTime + timeAtStart + timeAtEnd + travelTime)
			{
				startTime = -1;
				IsActive = false;
			}
			else if (now < startTime + timeAtStart)
			{
				// During the start hold, the clone is pinned to StartPosition each frame.
				UpdatePosition(PrefabClone, StartPosition);
			}
			else if (now > startTime + timeAtStart + travelTime)
			{
			}
			else
			{
				var a = StartViewPoint;
				var b = EndViewPoint;

				a = tutorialCamera.ViewportToWorldPoint(a);
				b = tutorialCamera.ViewportToWorldPoint(b);

				// span is the time since the move began, and t = span / travelTime runs from 0 to
				// 1. For example, 1 s into a 2 s move gives t = 0.5 before the curve is applied.
				var span = now - (startTime + timeAtStart);
				var t = span / travelTime;
				var pos = Vector3.Lerp(a, b, motion.Evaluate(t));

				UpdatePosition(PrefabClone, pos);
			}
		}

		/// <summary>
		/// Sets the world position, then zeroes only the local z.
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
			// Called from Initialize as well. At that point no clone exists and the content may
			// already be inactive.
			IsActive = false;
			startTime = -1;
			StartPosition = Vector3.zero;
			EndPosition = Vector3.zero;
			StartCamera = null;
			EndCamera = null;
			if(PrefabClone != null)
			{
				Destroy(PrefabClone.gameObject);
			}
			// The content is only turned off when it is active.
			if(!content.IsActive)
			{
				return;
			}
			if (content != null)
			{
				content.SetActive(false);
			}
			startTime = -1;
		}
	}
}
