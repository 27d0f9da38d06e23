/*
 * Checks localization against the game's own data folder. One test builds two LocalizedText labels
 * and a LanguageDropdown on bare GameObjects, runs one frame, then switches the dropdown to
 * French. The other loads every rule set and requires that each localization key named by the
 * rules and screens exists in the table.
 */
using System.Collections.Generic;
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
			// Language 0 is selected here and again at the end, so a later test is not left in
			// French.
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
			// UpdateLayout fills the X placeholder with 3. The assertions expect "Unlocks at level
			// 3" in English and "Débloqué au niveau 3" in French, so the argument has to survive a
			// language switch.
			unlockText.UpdateLayout("UNLOCKS_AT_LEVEL_X", 3);
			var picker = new GameObject("Language");
			var dropdown = picker.AddComponent<Dropdown>();
			picker.AddComponent<LanguageDropdown>().Reset();
			// The texts and dropdown options are only read after one engine frame has run.
			EngineHost.RunFrame();

			Assert.Equal("Settings", label.GetComponent<Text>().text);
			Assert.Equal("Unlocks at level 3", unlock.GetComponent<Text>().text);
			Assert.Equal(new[] { "English", "French" }, dropdown.options.ConvertAll(o => o.text));

			// Setting the dropdown value alone must select French and redraw both labels, with no
			// further frame run.
			dropdown.value = 1;
			Assert.Equal(Language.French, Localization.Instance.SelectedLanguage);
			Assert.Equal("Paramètres", label.GetComponent<Text>().text);
			Assert.Equal("Débloqué au niveau 3", unlock.GetComponent<Text>().text);
			Localization.Instance.SelectLanguage(0);
		}

		[Fact]
		public void EveryKeyTheRulesAndTheScreensNameIsInTheTable()
		{
			EngineHost.Reset();
			EngineHost.DataPath = global::Player.Boot.FindDataPath();
			Rules.LoadAllRules();
			// Keys that screens use directly are listed by hand; the loops below add each key
			// field of every loaded rule.
			var keys = new List<string> { "SETTINGS_AUDIO_UI", "SETTINGS_PUSH_LEAGUE", "SETTINGS_VERSION", "LEAGUE_FIGHT", "LEAGUE_0", "LEAGUE_1", "LEAGUE_2", "TUTORIAL_WELCOME_GUIDE", "CHAPTER_REQUIRE_BUILDING_X_AT_LEVEL_Y", "PromoCode.Description" };
			foreach (var rule in Rules.Upgrades.Values)
				keys.AddRange(new[] { rule.NameLocalizationKey, rule.DescLocalizationKey, rule.UnlockKey, rule.UpgradeKey, rule.UnlockTitleKey, rule.UpgradeTitleKey });
			foreach (var rule in Rules.Tutorials.Values)
				keys.AddRange(new[] { rule.TextLocalizationKey, rule.GuideLocalizationKey });
			foreach (var rule in Rules.Levels.Values)
				keys.Add(rule.NameLocalizationKey);
			foreach (var rule in Rules.Achievements.Values)
				keys.AddRange(new[] { rule.NameLocalizationKey, rule.DescLocalizationKey });
			foreach (var rule in Rules.Offers.Values)
				keys.AddRange(new[] { rule.NameLocalizationKey, rule.DescLocalizationKey, rule.GuideLocalizationKey });
			foreach (var rule in Rules.PushMessages.Values)
				keys.AddRange(new[] { rule.NameLocalizationKey, rule.DescLocalizationKey, rule.ActionLocalizationKey });
			// FindAll keeps only the missing keys, so a failure shows exactly which keys are
			// absent.
			Assert.Empty(keys.FindAll(key => !Localization.KeyExist(key)));
		}
	}
}
