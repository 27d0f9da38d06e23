/*
 * Shows a text label over a tracked transform and follows its position and rotation. Show stores
 * the point and camera, places the label, sets the text key and activates it. LateUpdate
 * repositions the label whenever the transform reports a change, until Hide clears the point.
 */
using JetBrains.Annotations;
using Polyglot;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialText : Singleton<TutorialText>
	{
		[SerializeField] private TextContent textContent;
		[SerializeField] private RectTransform textTransform;
		[SerializeField] private Camera tutorialCamera;

		public Transform CurrentPoint { get; set; }
		public Camera CurrentCamera { get; set; }

		/// <summary>
		/// Shows the text at the specified point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="pointCamera">Point camera.</param>
		/// <param name="text">Text.</param>
		public void Show(Transform point, Camera pointCamera, string text)
		{
			CurrentCamera = pointCamera;
			CurrentPoint = point;
			UpdatePosRot();

			// The text is given as a key to the text content, not as literal text.
			textContent.Key = text;
			textContent.SetActive(true);
		}

		private void UpdatePosRot()
		{
			var point = CurrentPoint.position;

			// With a source camera, the point goes through that camera's screen space into the
			// tutorial camera's world, using the screen depth. Without one, the world position is
			// used directly.
			if(CurrentCamera != null)
			{
				point = CurrentCamera.WorldToScreenPoint(point);
				point = tutorialCamera.ScreenToWorldPoint(point);
			}

			textTransform.position = point;
			point = textTransform.localPosition;
			textTransform.localPosition = new Vector3(point.x, point.y, 0);

			// The rotation is copied as world Euler angles straight from the tracked transform,
			// with no camera conversion.
			point = CurrentPoint.eulerAngles;
			textTransform.eulerAngles = point;
		}

		/// <summary>
		/// Hides this instance.
		/// </summary>
		public void Hide()
		{
			CurrentPoint = null;
			if(!textContent.IsActive)
			{
				return;
			}
			textContent.SetActive(false);
		}

		[UsedImplicitly]
		public void LateUpdate()
		{
			// Tracking stops once Hide sets CurrentPoint to null.
			if (CurrentPoint != null && CurrentPoint.hasChanged)
			{
				UpdatePosRot();
			}
		}
	}
}
