/*
 * Shows the tutorial guide dialog. Callers set the static GuideContext, which supplies the rule
 * and close action; Open turns the rule's delays into absolute times. Update then opens the dialog
 * with talking animations, and later shows the hand tap and close button, the last two only for
 * rules that close on click. HorizontalGuidePosition wraps one side's character and its top and
 * bottom speech boxes, and Initialize activates the side and box matching the rule's position.
 * Close resumes the pause when the rule stopped time and runs the context's close action.
 */
using System;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor {
	[Serializable]
	public class HorizontalGuidePosition {
		[SerializeField] private TextContent bottom = null;
		[SerializeField] private TextContent top = null;
		[SerializeField] private ContentPanel unit = null;
		[SerializeField] private Animator animator = null;
		[SerializeField] private Animation animation = null;
		[SerializeField] private UnitSettings settings = null;

		public bool IsActive { get; set; }

		/// <summary>
		/// The top box wins when active; otherwise the bottom box's point is used, even if that box
		/// is hidden.
		/// </summary>
		public Transform TapPoint => top.IsActive ? top.TapPoint : bottom.TapPoint;

		public void Reset(Transform transform) {
		}

		/// <summary>
		/// Playing on its own layer in Blend mode lets Talking mix with animations on other layers,
		/// since Play stops only animations on the same layer.
		/// </summary>
		public void Talk() {
			if (IsActive) {
				if (animator != null) { animator.SetTrigger("Talk"); }

				if (animation != null) {
					var state = animation["Talking"];
					state.layer = 2;
					state.blendMode = AnimationBlendMode.Blend;
					animation.Play("Talking");
				}
			}
		}

		/// <summary>
		/// Layer 3 keeps Blinking separate from Talking on layer 2, so both can run at once.
		/// </summary>
		public void Blinking() {
			if (IsActive) {
				if (animator != null) { animator.SetTrigger("Blinking"); }

				if (animation != null) {
					var state = animation["Blinking"];
					state.layer = 3;
					state.blendMode = AnimationBlendMode.Blend;
					animation.Play("Blinking");
				}
			}
		}

		/// <summary>
		/// At most one box shows: the top box when isTop, the bottom box otherwise, and both are
		/// hidden when the side is inactive.
		/// </summary>
		public void SetActive(bool active, bool isTop) {
			IsActive = active;
			unit.SetActive(active);

			top.SetActive(active && isTop);
			bottom.SetActive(active && !isTop);
		}

		public void UpdateSortOrder(int sortingLayerID, int sort) {
			settings.UpdateSortOrder(sortingLayerID, sort);
		}

		/// <summary>
		/// Both boxes get the key so whichever one is shown has the text.
		/// </summary>
		public void UpdateText(string textKey) {
			bottom.Key = textKey;
			top.Key = textKey;
		}

		public void Idle() { }
	}

	public class Guide : StateDialogSingleton<Guide> {
		[SerializeField] private HorizontalGuidePosition left = null;
		[SerializeField] private HorizontalGuidePosition right = null;
		[SerializeField] [SortingLayer] private int sortingLayerId = 0;
		[SerializeField] private int sortOrder = 0;
		[SerializeField] private ButtonContent guideCloseButton = null;
		[SerializeField] private FSMState offState = null;
		[SerializeField] private GameObject handTap = null;
		public static GuideContext Context { get; set; }

		private float timeStarted;
		private float timeForHandTap;
		private float timeForCloseButton;
		private bool isStarted;

		/// <summary>
		/// Sort orders and the close listener are set only after WaitForRulesAndProgress.Wait
		/// clears; base Start runs after that.
		/// </summary>
		public override System.Collections.IEnumerator Start() {
			while (WaitForRulesAndProgress.Wait) { yield return null; }
			left.UpdateSortOrder(sortingLayerId, sortOrder);
			right.UpdateSortOrder(sortingLayerId, sortOrder);
			guideCloseButton.SetListener(CloseGuide);
			yield return StartCoroutine(base.Start());
		}

		/// <summary>
		/// Reaches the off state by FSM and state name, whereas CloseGuide uses the serialized
		/// offState.
		/// </summary>
		public static void Off() {
			FSMService.Go("GuideFSM", "Off");
		}

		private void CloseGuide() {
			FSMService.Go(offState);
			// Analytics and sound for focused guides only
			if (Context.Rule.CloseOnClick) {
				AnalyticsService.LogEvent("CloseGuide");
				Tutorials.FinishTutorialGuide(Context.Location);
				Sound.Instance.PlayCloseGuide();
			}
		}

		protected override void Toggle(bool toggle) {
			base.Toggle(toggle);
		}

		/// <summary>
		/// Times are absolute, e.g. Time.time 10 with Delay 2 shows the guide at 12. The hand tap
		/// and close button start hidden for Update to reveal, and nothing starts without a
		/// context.
		/// </summary>
		protected override void Open() {
			if (Context == null) {
				Log.ErrorNullRef("Guide", "GuideContext", this);
				return;
			}

			timeStarted = Time.time + Context.Rule.Delay;
			timeForHandTap = Time.time + Context.Rule.HandTapDelay;
			timeForCloseButton = Time.time + Context.Rule.CloseButtonDelay;

			guideCloseButton.SetActive(false);
			handTap.SetActive(false);
			isStarted = true;
		}

		/// <summary>
		/// Each timer fires once: it is set to -1 after firing and the &gt; 0 test then skips it.
		/// The activeSelf checks avoid acting on things already shown.
		/// </summary>
		public void Update() {
			if (!isStarted) { return;}
			if (Context == null) { return; }
			var time = Time.time;
			if (timeStarted > 0 && time >= timeStarted && !Content.activeSelf) {
				Open(PlayAnimations);
				Initialize(Context);
				timeStarted = -1;
			}

			// Guides without CloseOnClick never show the hand tap or the close button.
			if (!Context.Rule.CloseOnClick) { return; }
			if (timeForHandTap > 0 && time >= timeForHandTap && !handTap.activeSelf) {
				ActivateHandTap();
				timeForHandTap = -1;
			}

			if (timeForCloseButton > 0 && time >= timeForCloseButton && !guideCloseButton.IsActive) {
				guideCloseButton.SetActive(true);
				timeForCloseButton = -1;
			}
		}

		/// <summary>
		/// TopLeft shows the left top box, BottomLeft the left bottom box, and likewise for the
		/// right side; the side not named is deactivated.
		/// </summary>
		void Initialize(GuideContext context) {
			left.SetActive(context.Rule.Position == GuidePosition.TopLeft ||
				context.Rule.Position == GuidePosition.BottomLeft,
				context.Rule.Position == GuidePosition.TopLeft);
			right.SetActive(context.Rule.Position == GuidePosition.BottomRight ||
				context.Rule.Position == GuidePosition.TopRight,
				context.Rule.Position == GuidePosition.TopRight);

			left.UpdateText(context.Rule.Textkey);
			right.UpdateText(context.Rule.Textkey);

			left.Idle();
			right.Idle();
		}

		/// <summary>
		/// The left side is preferred; if neither side is active, the hand tap is shown but keeps
		/// its previous parent and position.
		/// </summary>
		void ActivateHandTap() {
			handTap.SetActive(true);
			if (left.IsActive) {
				handTap.transform.SetParent(left.TapPoint, false);
				handTap.transform.localPosition = Vector3.zero;
			}
			else if (right.IsActive) {
				handTap.transform.SetParent(right.TapPoint, false);
				handTap.transform.localPosition = Vector3.zero;
			}
		}

		private void PlayAnimations() {
			Sound.Instance.PlayGuide();
			left.Talk();
			right.Talk();
		}

		/// <summary>
		/// isStarted is cleared first so Update stops firing timers; Context is read without a null
		/// check, so it must still be set here.
		/// </summary>
		protected override void Close() {
			isStarted = false;

			base.Close();
			if (Context.Rule.StopTime) { Pause.Instance.StopPause(false); }
			if (Context.CloseAction != null) {
				Context.CloseAction();
			}
		}

		protected override void TurnOff() {
			base.TurnOff();
		}

		/// <summary>
		/// Bundles the guide's location, rule and the callback run on close.
		/// </summary>
		public class GuideContext {
			[SerializeField] private Action closeAction;

			[SerializeField]
			private LocationType location;

			public GuideContext(LocationType locationType, GuideRule rule, Action action) {
				Location = locationType;
				Rule = rule;
				CloseAction = action;
			}

			public GuideRule Rule { get; set; }

			public Action CloseAction {
				get { return closeAction; }
				set { closeAction = value; }
			}

			public LocationType Location {
				get { return location; }
				set { location = value; }
			}
		}
	}
}
