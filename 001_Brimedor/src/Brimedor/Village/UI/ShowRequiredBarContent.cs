/*
 * Wires the button to a show callback and, while the panel is active, fills the text with the
 * required upgrade's localized name and level. The listener is replaced even when the text is
 * skipped.
 */
using System;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
	[Serializable]
	public class ShowRequiredBarContent : ContentPanel
	{
		[SerializeField] private LocalizedText text;
		[SerializeField] private ButtonContent button;

		public ShowRequiredBarContent()
		{
		}

		private void SetListener(UnityAction onShow)
		{
			button.SetListener(onShow);
		}

		public void UpdateLayout(RequiredUpgrade required, UnityAction onShow)
		{
			SetListener(onShow);
			if (IsActive && required.Upgrade != null)
			{
				text.SetParameters(Localization.Get(required.Upgrade.NameLocalizationKey), required.Level);
			}
		}
	}
}
