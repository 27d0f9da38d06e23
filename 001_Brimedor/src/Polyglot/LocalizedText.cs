/*
 * Writes the localized string into a Unity UI Text through the base class's SetText hook.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;


namespace Polyglot
{
	/// <summary>
	/// Localized text.
	/// </summary>
	[RequireComponent (typeof(Text))]
	[AddComponentMenu("UI/Localized Text", 11)]
	public class LocalizedText : LocalizedTextComponent<Text>
	{
		#region Abstract methods implementation
		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="value">Value.</param>
		protected override void SetText(Text text, string value)
		{
			// A null component only logs a warning naming this object and sets nothing.
			if (text == null) {
				Debug.LogWarning ("Missing text component for " + this, this);
				return;
			}
			text.text = value;
		}
		#endregion
	}
}
