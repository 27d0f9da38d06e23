using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;


namespace Polyglot
{
	[AddComponentMenu("UI/Language Dropdown", 36)]
	public class LanguageDropdown : MonoBehaviour, ILocalize
	{
		[SerializeField]
		[Tooltip("The dropdown to populate with all the available languages")]
		Dropdown dropdown;

		#region Localize methods
		/// <summary>
		/// Initializes this instance. This is called in the Reset function.
		/// </summary>
		[UsedImplicitly]
		public void Reset()
		{
			// Set up components
			this.dropdown = GetComponent<Dropdown>();
		}

		/// <summary>
		/// Initializes this instance. This is called in the Start function.
		/// </summary>
		[UsedImplicitly]
		public void Start()
		{
			CreateDropdown();

			// Adds a localization event which will be called after changing the language
			Localization.Instance.AddOnLocalizeEvent(this);
		}
		#endregion

		void CreateDropdown ()
		{
			HideFlags flags = this.dropdown.hideFlags;
			// DontSaveInEditor is set while the options are rebuilt, and the original flags are
			// put back afterwards.
			this.dropdown.hideFlags = HideFlags.DontSaveInEditor;

			this.dropdown.options.Clear ();

			// Add options
			List<string> englishLanguages = Localization.Instance.EnglishLanguageNames;
			for (int i = 0; i < englishLanguages.Count; ++i) {
				var language = englishLanguages[i];
				this.dropdown.options.Add (new Dropdown.OptionData (language));
			}

			// Reset dropdown to force property drawer to update
			this.dropdown.value = -1;
			// SelectedLanguageIndex is used as an option position, so it must index the same
			// EnglishLanguageNames order the options were added in.
			this.dropdown.value = Localization.Instance.SelectedLanguageIndex;

			// Reset flags
			this.dropdown.hideFlags = flags;
		}

		#region ILocalize implementation
		public void OnLocalize()
		{
			// Setting the value raises onValueChanged, so the listener is detached first.
			// Otherwise SelectLanguage would run again from inside the localize event. It is
			// reattached so user picks still select a language.
			this.dropdown.onValueChanged.RemoveListener (Localization.Instance.SelectLanguage);
			this.dropdown.value = Localization.Instance.SelectedLanguageIndex;
			this.dropdown.onValueChanged.AddListener (Localization.Instance.SelectLanguage);
		}
		#endregion
	}
}
