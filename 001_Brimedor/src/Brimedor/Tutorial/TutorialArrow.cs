/*
 * Keeps a tutorial arrow pinned to a target transform. Show stores the target and its camera and
 * places the arrow at once. LateUpdate places it again only when a target is set and its
 * hasChanged flag is true. Hide clears the target, which ends those updates.
 */
using JetBrains.Annotations;
using Brimedor;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialArrow : Singleton<TutorialArrow>
	{
		[SerializeField]
		private Transform debugTransform;

		[SerializeField]
		private Camera tutorialCamera;

		[SerializeField]
		private ContentPanel arrowContent;

		[SerializeField]
		private Transform arrow;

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

			arrowContent.SetActive(true);
		}

		private void UpdatePosRot()
		{
			Vector3 pos = CurrentPoint.position;

			// With no camera the target's world position is used as is; otherwise it goes to
			// screen space and back through the tutorial camera, then local z is zeroed.
			if(null != CurrentCamera)
			{
				pos = CurrentCamera.WorldToScreenPoint(pos);
				pos = tutorialCamera.ScreenToWorldPoint(pos);
			}

			arrow.position = pos;

			pos = arrow.localPosition;
			arrow.localPosition = new Vector3(pos.x, pos.y, 0);

			arrow.eulerAngles = CurrentPoint.eulerAngles;
		}

		public void Hide()
		{
			CurrentPoint = null;

			if(!arrowContent.IsActive)
				return;

			arrowContent.SetActive(false);
		}

		[UsedImplicitly]
		public void LateUpdate()
		{
			if(CurrentPoint != null && CurrentPoint.hasChanged)
			{
				UpdatePosRot();
			}
		}
	}
}
