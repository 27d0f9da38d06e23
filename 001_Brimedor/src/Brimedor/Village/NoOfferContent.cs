/*
 * Serializable UI group showing a localized no-offer message whose key the caller sets, plus a
 * button whose click action the caller supplies.
 */
namespace Brimedor.Village
{
	using System;
	using UnityEngine;
	using UnityEngine.Events;

	[Serializable]
	public class NoOfferContent : ContentPanel
	{
		[SerializeField]
		private TextContent text;

		[SerializeField]
		private ButtonContent button;

		public void UpdateLayout(string key)
		{
			text.Key = key;
		}

		public void SetListener(UnityAction call)
		{
			button.SetListener(call);
		}
	}
}
