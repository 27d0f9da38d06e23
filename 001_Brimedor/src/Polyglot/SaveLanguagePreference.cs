using UnityEngine;
using JetBrains.Annotations;


namespace Polyglot
{
	public class SaveLanguagePreference : MonoBehaviour, ILocalize
	{
		/// <summary>
		/// Changing this key loses the choice saved under the previous one.
		/// </summary>
		[SerializeField]
		private string preferenceKey = "Polyglot.SelectedLanguage";

		/// <summary>
		/// With nothing stored, GetInt returns 0, so a first run selects the Language whose value
		/// is 0.
		/// </summary>
		[UsedImplicitly]
		public void Start()
		{
			// Load last used language
			Localization.Instance.SelectedLanguage = (Language)PlayerPrefs.GetInt (this.preferenceKey);

			// Adds a localization event which will be called after changing the language
			Localization.Instance.AddOnLocalizeEvent (this);
		}

		/// <summary>
		/// Runs on each localize event, so the choice is stored as an int after every language
		/// change.
		/// </summary>
		public void OnLocalize()
		{
			// Save language to player settings
			PlayerPrefs.SetInt (this.preferenceKey, (int)Localization.Instance.SelectedLanguage);
		}
	}
}
