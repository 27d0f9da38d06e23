using System.IO;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brimedor.Tests
{
	public class LocalizationTests
	{
		[Fact]
		public void LocalizedTextFollowsTheShippedTableAndTheLanguageDropdown()
		{
			EngineHost.Reset();
			EngineHost.DataPath = global::Player.Boot.FindDataPath();
			Localization.Instance.SelectLanguage(0);

			var label = new GameObject("Label");
			label.AddComponent<Text>();
			var title = label.AddComponent<LocalizedText>();
			title.Reset();
			title.Key = "SETTINGS_TITLE";
			var unlock = new GameObject("Unlock");
			unlock.AddComponent<Text>();
			var unlockText = unlock.AddComponent<LocalizedText>();
			unlockText.Reset();
			unlockText.UpdateLayout("UNLOCKS_AT_LEVEL_X", 3);
			var picker = new GameObject("Language");
			var dropdown = picker.AddComponent<Dropdown>();
			picker.AddComponent<LanguageDropdown>().Reset();
			EngineHost.RunFrame();

			Assert.Equal("Settings", label.GetComponent<Text>().text);
			Assert.Equal("Unlocks at level 3", unlock.GetComponent<Text>().text);
			Assert.Equal(new[] { "English", "French" }, dropdown.options.ConvertAll(o => o.text));

			dropdown.value = 1;
			Assert.Equal(Language.French, Localization.Instance.SelectedLanguage);
			Assert.Equal("Paramètres", label.GetComponent<Text>().text);
			Assert.Equal("Débloqué au niveau 3", unlock.GetComponent<Text>().text);
			Localization.Instance.SelectLanguage(0);
		}
	}
}
