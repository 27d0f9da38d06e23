using System.Collections;
using JetBrains.Annotations;
using Polyglot;
using UnityEngine;

namespace Brimedor.Tutorial
{
	public class TutorialTips : Singleton<TutorialTips>
	{
		[SerializeField] private TextContent textContent;
		[SerializeField] private Animator animator;
		private Coroutine closeRoutine;

		public bool IsOpen
		{
			get { return textContent.IsActive; }
		}

		/// <summary>
		/// Shows the tip with the specified text.
		/// </summary>
		/// <param name="text">Text.</param>
		public void Show(string text)
		{
			if(closeRoutine != null)
			{
				StopCoroutine(closeRoutine);
				closeRoutine = null;
			}
			textContent.Key = text;
			textContent.SetActive(true);

			animator.SetBool("IsOpen", true);
		}

		/// <summary>
		/// Hides this instance.
		/// </summary>
		public void Hide()
		{
			if(!textContent.IsActive)
			{
				return;
			}
			// Lets the close animation play before the text is deactivated; a close already
			// pending is replaced, so Show always stops the one that runs.
			if(closeRoutine != null)
			{
				StopCoroutine(closeRoutine);
			}
			closeRoutine = StartCoroutine(Close());
		}

		IEnumerator Close()
		{
			animator.SetBool("IsOpen", false);
			// The tip stays active for 0.5 seconds after Hide is called, so IsOpen still reports
			// true during that time.
			yield return new WaitForSeconds(0.5f);
			textContent.SetActive(false);
		}
	}
}
