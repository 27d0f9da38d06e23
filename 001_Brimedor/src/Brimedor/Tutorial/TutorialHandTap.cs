/*
 * Places a tutorial hand over a tracked transform and keeps it there while that transform reports
 * changes. Show stores the point and its camera, positions the hand and turns the content on. Hide
 * clears the point, which also stops the tracking in LateUpdate.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialHandTap : Singleton<TutorialHandTap>
	{
		[SerializeField] private Transform debugTransform;

		[SerializeField] private float distance;
		
		[SerializeField] private Camera tutorialCamera;
		[SerializeField] private ContentPanel content;

		[SerializeField] private Transform hand;

		public Transform CurrentPoint { get; set; }
		public Camera CurrentCamera { get; set; }

		protected override void Initialize()
		{
			base.Initialize();
			Hide();
		}

		[UsedImplicitly]
		public virtual void Start()
		{
		}

		public void Show(Transform point, Camera pointCamera)
		{
			CurrentCamera = pointCamera;
			CurrentPoint = point;
			UpdatePosRot();

			content.SetActive(true);
		}

		private void UpdatePosRot()
		{
			var point = CurrentPoint.position;

			// With a source camera, the point is taken to that camera's screen position and back
			// out through the tutorial camera. The screen z (depth from the source camera) is
			// reused as the depth. Without one, the world position is used as is.
			if(CurrentCamera != null)
			{
				point = CurrentCamera.WorldToScreenPoint(point);
				point = tutorialCamera.ScreenToWorldPoint(point);
			}

			hand.position = point;
			point = hand.localPosition;
			// Flattens the hand onto its parent's plane while keeping its x and y.
			hand.localPosition = new Vector3(point.x, point.y, 0);
		}

		/// <summary>
		/// Hides this instance.
		/// </summary>
		public void Hide()
		{
			CurrentPoint = null;
			if(!content.IsActive)
			{
				return;
			}
			content.SetActive(false);
		}

		[UsedImplicitly]
		public void LateUpdate()
		{
			// The hand is repositioned only when the tracked transform reports a change, and never
			// after Hide has cleared CurrentPoint.
			if (CurrentPoint != null && CurrentPoint.hasChanged)
			{
				UpdatePosRot();
			}
		}
	}
}
