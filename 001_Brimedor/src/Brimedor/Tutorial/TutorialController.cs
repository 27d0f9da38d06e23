using System.Collections;
using System.Collections.Generic;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Tutorial
{
	/// <summary>
	/// Points the player at tutorial elements with the overlay widgets: arrow, focus, hand tap and
	/// text at the element's points, the hand drag, the prefab move and the tips. Elements and
	/// buttons register here; forcing one element makes the buttons of all the others
	/// non-interactable until EndForcing.
	/// </summary>
	public static class TutorialController
	{
		private static readonly List<TutorialElement> elements = new List<TutorialElement>();
		private static readonly List<ButtonContent> buttons = new List<ButtonContent>();

		/// <summary>
		/// The buttons that forcing turned off, to turn on again when it ends.
		/// </summary>
		private static readonly List<Button> blocked = new List<Button>();

		public static void AddTutorialElement(TutorialElement element)
		{
			if (!elements.Contains(element))
			{
				elements.Add(element);
			}
		}

		public static void AddTutorialElement(ButtonContent button)
		{
			if (!buttons.Contains(button))
			{
				buttons.Add(button);
			}
		}

		public static void RemoveElement(ButtonContent button)
		{
			buttons.Remove(button);
		}

		/// <summary>
		/// Only forces the element.
		/// </summary>
		public static Coroutine ShowTutorial(TutorialElement element)
		{
			return ShowTutorial(element, null, true, false, null, false, null);
		}

		/// <summary>
		/// The text is shown only when the action asks for it.
		/// </summary>
		public static Coroutine ShowTutorial(TutorialElement element, Camera pointCamera, TutorialActionRule action, string textKey)
		{
			return ShowTutorial(element, pointCamera, action.Force, action.Arrow, action.Focus, action.Tap, action.Text ? textKey : null);
		}

		/// <summary>
		/// The widgets appear a frame later, once the element's screen has laid itself out; they
		/// then follow their points. A null focus rule means no focus.
		/// </summary>
		public static Coroutine ShowTutorial(TutorialElement element, Camera pointCamera, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey)
		{
			if (element == null)
			{
				Log.ErrorNullRef("Tutorial", "TutorialElement");
				return null;
			}
			if (force)
			{
				Force(element);
			}
			return element.StartCoroutine(Show(element, pointCamera, arrow, focus, tap, textKey));
		}

		private static IEnumerator Show(TutorialElement element, Camera pointCamera, bool arrow, TutorialFocusRule focus, bool tap, string textKey)
		{
			yield return null;
			if (arrow && Singleton<TutorialArrow>.HasInstance())
			{
				Singleton<TutorialArrow>.Instance.Show(element.ArrowPoint, pointCamera);
			}
			if (focus != null && Singleton<TutorialFocus>.HasInstance())
			{
				Singleton<TutorialFocus>.Instance.Show(element.FocusPoint, focus, pointCamera);
			}
			if (tap && Singleton<TutorialHandTap>.HasInstance())
			{
				Singleton<TutorialHandTap>.Instance.Show(element.TapPoint, pointCamera);
			}
			if (!string.IsNullOrEmpty(textKey) && Singleton<TutorialText>.HasInstance())
			{
				Singleton<TutorialText>.Instance.Show(element.TextPoint, pointCamera, textKey);
			}
		}

		public static Coroutine ShowTips(string textKey)
		{
			TutorialTips tips = Singleton<TutorialTips>.Instance;
			return tips.StartCoroutine(ShowTips(tips, textKey));
		}

		private static IEnumerator ShowTips(TutorialTips tips, string textKey)
		{
			tips.Show(textKey);
			yield return null;
		}

		public static void CloseTips()
		{
			if (Singleton<TutorialTips>.HasInstance())
			{
				Singleton<TutorialTips>.Instance.Hide();
			}
		}

		/// <summary>
		/// Drags the hand from the element's tap point to the centre of a grid cell; grid cells are
		/// centred on whole world units.
		/// </summary>
		public static Coroutine ShowHandDrag(TutorialElement element, Vector2 grid, Camera elementCamera, Camera gridCamera, bool force, bool focus)
		{
			if (force)
			{
				Force(element);
			}
			TutorialHandDrag drag = Singleton<TutorialHandDrag>.Instance;
			return drag.StartCoroutine(ShowHandDrag(drag, element, new Vector3(grid.x, grid.y, 0), elementCamera, gridCamera, focus));
		}

		private static IEnumerator ShowHandDrag(TutorialHandDrag drag, TutorialElement element, Vector3 end, Camera elementCamera, Camera gridCamera, bool focus)
		{
			yield return null;
			if (focus && Singleton<TutorialFocus>.HasInstance())
			{
				Singleton<TutorialFocus>.Instance.Show(element.FocusPoint, TutorialFocusRule.Default, elementCamera);
			}
			drag.Show(element.TapPoint, end, elementCamera, gridCamera);
		}

		/// <summary>
		/// Moves a copy of the prefab from the centre of a grid cell to the target.
		/// </summary>
		public static Coroutine ShowPrefabMove(GameObject prefab, Vector2 grid, Camera gridCamera, Vector3 target, Camera targetCamera)
		{
			TutorialPrefabMove move = Singleton<TutorialPrefabMove>.Instance;
			return move.StartCoroutine(ShowPrefabMove(move, prefab, new Vector3(grid.x, grid.y, 0), gridCamera, target, targetCamera));
		}

		private static IEnumerator ShowPrefabMove(TutorialPrefabMove move, GameObject prefab, Vector3 start, Camera gridCamera, Vector3 target, Camera targetCamera)
		{
			move.Show(prefab, start, target, gridCamera, targetCamera);
			yield return null;
		}

		/// <summary>
		/// The text shown beside the arrow goes with it.
		/// </summary>
		public static void HideArrow()
		{
			if (Singleton<TutorialArrow>.HasInstance())
			{
				Singleton<TutorialArrow>.Instance.Hide();
			}
			if (Singleton<TutorialText>.HasInstance())
			{
				Singleton<TutorialText>.Instance.Hide();
			}
		}

		public static void HideFocus()
		{
			if (Singleton<TutorialFocus>.HasInstance())
			{
				Singleton<TutorialFocus>.Instance.Hide();
			}
		}

		public static void HideHandTap()
		{
			if (Singleton<TutorialHandTap>.HasInstance())
			{
				Singleton<TutorialHandTap>.Instance.Hide();
			}
		}

		public static void HideHandDrag()
		{
			if (Singleton<TutorialHandDrag>.HasInstance())
			{
				Singleton<TutorialHandDrag>.Instance.Hide();
			}
		}

		/// <summary>
		/// Turns off the buttons of every other element (a button element's own button, else the
		/// button the element sits on or in); the buttons already off stay as they are.
		/// </summary>
		private static void Force(TutorialElement element)
		{
			EndForcing();
			elements.RemoveAll(other => other == null);
			for (int i = 0; i < elements.Count; i++)
			{
				TutorialButtonElement other = elements[i] as TutorialButtonElement;
				if (elements[i] != element)
				{
					Block(other != null ? other.Button : elements[i].GetComponentInParent<Button>());
				}
			}
			for (int i = 0; i < buttons.Count; i++)
			{
				if (buttons[i].TutorialElement != element)
				{
					Block(buttons[i].Button);
				}
			}
		}

		private static void Block(Button button)
		{
			if (button != null && button.interactable)
			{
				button.interactable = false;
				blocked.Add(button);
			}
		}

		public static void EndForcing()
		{
			for (int i = 0; i < blocked.Count; i++)
			{
				if (blocked[i] != null)
				{
					blocked[i].interactable = true;
				}
			}
			blocked.Clear();
		}
	}
}
