/*
 * Opens a circular spotlight on a target and later fades it out. Show stores the rule, target and
 * camera and schedules the opening for rule.Delay seconds later. Each LateUpdate then grows the
 * circle from StartDiameter to Diameter and fades the canvas in over StartDuration. FinishStart
 * stamps the fade-out start, and once EndDuration has passed the fade-out calls Hide, which clears
 * the rule and target and resets both timers to -1, the value meaning inactive.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor;
using TrollsModel.TutorialRules;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialFocus : Singleton<TutorialFocus>
	{
		[SerializeField]
		private AnimationCurve openSize;

		[SerializeField]
		private AnimationCurve openAlpha;

		[SerializeField]
		private AnimationCurve closeAlpha;

		[SerializeField]
		private Transform debugTransform;

		[SerializeField]
		private RectTransform circle;

		[SerializeField]
		private RectTransform top;

		[SerializeField]
		private RectTransform bottom;

		[SerializeField]
		private RectTransform left;

		[SerializeField]
		private RectTransform right;

		[SerializeField]
		private Camera tutorialCamera;

		[SerializeField]
		private ContentPanel content;

		[SerializeField]
		private CanvasGroup canvasGroup;

		public Transform CurrentPoint { get; set; }
		public Camera CurrentCamera { get; set; }
		public bool IsFocusing { get; set; }
		public bool IsFinishing { get; set; }

		[SerializeField]
		private Transform focus;

		private TutorialFocusRule current;

		private float startTime = -1;
		private float endTime = -1;

		protected override void Initialize()
		{
			base.Initialize();
			Hide();
		}

		[UsedImplicitly]
		public IEnumerator Start()
		{
			UpdateSize(300);
			yield return null;
		}

		/// <summary>
		/// The four side panels sit half a diameter from the centre; for 300 the offset is 150, so
		/// left goes to (-150, 0) and top to (0, 150), with top and bottom as wide as the circle.
		/// </summary>
		private void UpdateSize(float diameter)
		{
			circle.sizeDelta = new Vector2(diameter, diameter);

			float offset = diameter / 2;
			left.localPosition = new Vector2(-offset, 0);
			left.anchoredPosition = new Vector2(-offset, 0);

			right.localPosition = new Vector2(offset, 0);
			right.anchoredPosition = new Vector2(offset, 0);

			bottom.localPosition = new Vector2(0, -offset);
			bottom.anchoredPosition = new Vector2(0, -offset);
			bottom.sizeDelta = new Vector2(diameter, 3000);

			top.localPosition = new Vector2(0, offset);
			top.anchoredPosition = new Vector2(0, offset);
			top.sizeDelta = new Vector2(diameter, 3000);
		}

		public void Show(Transform point, TutorialFocusRule rule, Camera pointCamera)
		{
			if(null == rule)
			{
				Log.ErrorNullRef("TutorialFocus", "rule", this);
				return;
			}

			IsFocusing = true;
			// current has to be set before UpdatePos, which reads its X and Y offsets.
			current = rule;

			CurrentCamera = pointCamera;
			CurrentPoint = point;
			UpdatePos();
			UpdateAlpha(0);

			if(null != content)
				content.SetActive(true);
			else Log.ErrorNullRef("TutorialFocus", "content", this);

			// LateUpdate ignores the opening while startTime is -1 or still in the future.
			startTime = Time.time + rule.Delay;
		}

		private void UpdatePos()
		{
			Vector3 pos = CurrentPoint.position;

			if(null != CurrentCamera)
			{
				pos = CurrentCamera.WorldToScreenPoint(pos);
				pos = tutorialCamera.ScreenToWorldPoint(pos);
			}

			focus.position = pos;

			pos = focus.localPosition;
			focus.localPosition = new Vector3(pos.x + current.XOffset, pos.y + current.YOffset, 0);
		}

		public void Hide()
		{
			CurrentPoint = null;
			current = null;

			IsFinishing = false;
			endTime = -1;
			startTime = -1;

			if(!content.IsActive)
				return;

			content.SetActive(false);
		}

		public void FinishStart()
		{
			IsFinishing = true;
			endTime = Time.time;
		}

		[UsedImplicitly]
		public void LateUpdate()
		{
			if(!content.IsActive)
				return;

			if(null == CurrentPoint)
				return;

			if(null == current)
			{
				Log.ErrorNullRef("TutorialFocus", "current");
				return;
			}

			float time = Time.time;

			if(startTime >= 0 && time > startTime)
			{
				UpdatePos();

				float fadeInTime = time - startTime;
				// Example: StartDuration 0.5 with 0.25 s past startTime gives 0.5; at 1 or more
				// the opening is done and startTime is reset, so it stops updating.
				float fadeInDelta = fadeInTime / current.StartDuration;

				float diameter = Mathf.Lerp(current.StartDiameter, current.Diameter, openSize.Evaluate(fadeInDelta));
				UpdateSize(diameter);
				UpdateAlpha(fadeInDelta);

				if(fadeInDelta >= 1.0f)
				{
					IsFocusing = false;
					startTime = -1;
				}
			}

			if(endTime >= 0)
			{
				float fadeOutTime = time - endTime;
				// The fade-out is checked separately from the fade-in, so if FinishStart is called
				// during the opening both run in one frame and this later alpha write wins.
				float fadeOutDelta = fadeOutTime / current.EndDuration;

				float alpha = Mathf.Lerp(1, 0, closeAlpha.Evaluate(fadeOutDelta));
				canvasGroup.alpha = alpha;

				if(fadeOutDelta >= 1.0f)
				{
					FinishEnd();
				}
			}
		}

		private void UpdateAlpha(float normalizedTime)
		{
			float alpha = Mathf.Lerp(0, 1, openAlpha.Evaluate(normalizedTime));
			canvasGroup.alpha = alpha;
		}

		private void FinishEnd()
		{
			Hide();
		}
	}
}
