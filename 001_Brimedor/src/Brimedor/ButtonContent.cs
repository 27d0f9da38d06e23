/*
 * Holds a serialized button and a tutorial element. It gives guarded access to the button's
 * interactable state and click listeners, and forwards tutorial display to TutorialController.
 * ButtonExt is a Button with an empty drag handler.
 */
using System;

using Brimedor.Tutorial;

using TrollsModel.Rules;
using TrollsModel.TutorialRules;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brimedor
{
	/// <summary>
	/// Because it implements IDragHandler, Unity's event system delivers drags started on this
	/// button to it rather than to a handler higher up, and the empty body discards them.
	/// </summary>
	public class ButtonExt : Button, IDragHandler
	{
		public void OnDrag(PointerEventData eventData)
		{
			//do nothing
		}
	}
	
	[Serializable]
	public class ButtonContent : ContentPanel
	{
		[SerializeField] private Button button;
		[SerializeField] private TutorialElement tutorialElement;

		public Button Button
		{
			get { return button; }
			set { button = value; }
		}

		public bool Interactable
		{
			get { return Button != null && Button.interactable; }
			set
			{
				if (Button != null)
				{
					Button.interactable = value;
				}
				else
				{
					Log.ErrorNullRef("GUI", "Button");
				}
			}
		}

		public TutorialElement TutorialElement
		{
			get { return tutorialElement; }
			set { tutorialElement = value; }
		}


		/// <summary>
		/// Removes all earlier onClick listeners first, whereas AddListener appends; both do
		/// nothing when there is no button.
		/// </summary>
		public void SetListener(UnityAction call)
		{
			if (Button == null)
			{
				return;
			}

			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(call);
		}

		public void AddListener(UnityAction call)
		{
			if (Button == null)
			{
				return;
			}

			Button.onClick.AddListener(call);
		}

		public Coroutine ShowTutorial(Camera pointCamera, TutorialActionRule action, string textKey)
		{
			return ShowTutorial(pointCamera,
				action.Force, action.Arrow, action.Focus,
				action.Tap, textKey);
		}

		private Coroutine ShowTutorial(Camera pointCamera, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey)
		{
			// Without a tutorial element this logs an error and returns null instead of a
			// coroutine.
			if (TutorialElement == null)
			{
				Log.ErrorNullRef("Tutorial", "SpeedupButton.TutorialElement");
				return null;
			}
			
			return TutorialController.ShowTutorial(TutorialElement, pointCamera, force, arrow, focus, tap, textKey);
		}
	}
}
