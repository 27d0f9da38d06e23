/*
 * Shows a skill and its localized description built from the upgrade's values. One localized text
 * is spread over up to three Text fields by wrapping parts in a fully transparent color tag. desc
 * shows the words with the placeholders hidden, valueDesc only the values, and upgradeBonusDesc
 * only the "(+...)" increases. Hidden parts are made transparent rather than removed, so each
 * field keeps the same text layout. When some value has ShowDelta and the level is past the unlock
 * level, placeholders are rewritten to show the current value plus its increase.
 */
using System.Text.RegularExpressions;
using Brimedor;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI {
	public class EntitySkill: BaseEntitySkill {
		
		/// <summary>
		/// The lazy pattern matches each brace span separately, such as "{0}" or "{1:P0}".
		/// </summary>
		private const string Pattern = @"\{.*?\}";
		/// <summary>
		/// An alpha of 00 makes the wrapped text invisible while it still takes up space.
		/// </summary>
		private const string NoAlphaColor = "<color=#00000000>";
		private const string EndColor = "</color>";

		[SerializeField] private Text valueDesc;
		[SerializeField] private Text upgradeBonusDesc;
		[SerializeField] private Animator animator;
		
		public override void UpdateLayout(TrollsModel.Rules.LevelUpgradeRule upgrade, int level) {
			bool hasLocalization = Polyglot.Localization.KeyExist(upgrade.NameLocalizationKey);
			if(hasLocalization) {
				this.title.Key = upgrade.NameLocalizationKey;


				// The delta form is used only when the level is strictly above UnlockLevel; at
				// exactly the unlock level the plain description is shown.
				if(upgrade.Values.FindAny(value => value.ShowDelta) && level > upgrade.UnlockLevel) {
					this.UpdateUpgradeDesc(upgrade, level);
				} else if(this.desc != null) {
					this.UpdateDesc(upgrade, level);
				}
			} else {
				this.title.Key = upgrade.NameLocalizationKey;
				this.UpdateDesc("NOT_AVAILABLE");
			}
			
			var entry = SkillIconRegistry.FindByName(upgrade.IconName);
			if(entry != null) {
				this.image.sprite = entry.Sprite;
				this.image.rectTransform.sizeDelta = entry.Sprite.textureRect.size;
			}
		}
		
		private void UpdateDesc(TrollsModel.Rules.LevelUpgradeRule upgrade, int level) {
			if(level >= upgrade.UnlockLevel) {
				this.UpdateDesc(upgrade.DescLocalizationKey, upgrade.LocalizationValues);
			} else {
				this.UpdateDesc("UNLOCKS_AT_LEVEL_X", upgrade.UnlockLevel);
			}
		}

		private void UpdateDesc(string key, params object[] localization) {
			var text = Localization.Get(key);
			
			if(localization != null && localization.Length > 0) {
				if(this.desc != null) {
					// Collapses " %" to "%" after formatting, so "15 %" becomes "15%".
					this.desc.text = string.Format(RemoveAll(text), localization).Replace(" %", "%");
				}
				if(this.valueDesc != null) {
					// Only {0}, {1} and their P0 forms stay visible here.
					this.valueDesc.text = string.Format(ShowValues(text, "{0}", "{1}", "{0:P0}", "{1:P0}"), localization).Replace(" %", "%");
				}
			} else {
				if(this.desc != null) {
					this.desc.text = text;
				}
			}
			
			if(this.upgradeBonusDesc != null) {
				this.upgradeBonusDesc.text = string.Empty;
			}
		}

		private void UpdateUpgradeDesc(TrollsModel.Rules.LevelUpgradeRule upgrade, int level) {
			if(level >= upgrade.UnlockLevel) {
				var text = Localization.Get(upgrade.DescLocalizationKey);
				// {1} must be rewritten before {0}, or the "{1}" that the second Replace inserts
				// would be rewritten again. "Deals {0}" becomes "Deals {0} (+{1})", so indices 0
				// and 2 hold values and 1 and 3 their increases.
				text = text.Replace("{1}", "{2} (+{3})").Replace("{0}", "{0} (+{1})");
				// "{1:P0}" does not contain "{1}", so the line above leaves the percent forms for
				// this line.
				text = text.Replace("{1:P0}", "{2:P0} (+{3:P0})").Replace("{0:P0}", "{0:P0} (+{1:P0})");
				if(this.desc != null) {
					this.desc.text = string.Format(RemoveAll(text), upgrade.UpgradeLocalizationValues).Replace(" %", "%");
				}

				if(this.valueDesc != null) {
					this.valueDesc.text = string.Format(ShowValues(text, "{0}", "{2}", "{0:P0}", "{2:P0}"), upgrade.UpgradeLocalizationValues).Replace(" %", "%");
				}

				if(this.upgradeBonusDesc != null) {
					this.upgradeBonusDesc.text = string.Format(ShowBonusValues(text, "(+{1})", "(+{3})", "(+{1:P0})", "(+{3:P0})"), upgrade.UpgradeLocalizationValues).Replace(" %", "%");
				}
			} else {
				Log.Error("Gui", ErrorCode.Arg_InvalidOption, "Trying to show enabled skill when disabled (upgrade=" + upgrade.Name + ")");
			}
		}

		/// <summary>
		/// Wraps the whole text in the transparent tag, then closes the tag around each listed
		/// token. For example, "Deals {0} damage" with "{0}" becomes "&lt;color=#00000000&gt;Deals
		/// &lt;/color&gt;{0}&lt;color=#00000000&gt; damage&lt;/color&gt;", so only the token
		/// renders.
		/// </summary>
		private string ShowBonusValues(string localizedText, params string[] show) {
			localizedText = NoAlphaColor + localizedText + EndColor;
			for(int i = 0; i < show.Length; ++i) {
				string s = show[i];
				localizedText = localizedText.Replace(s, EndColor + s + NoAlphaColor);
			}
			return localizedText;
		}

		private string ShowValues(string localizedText, params string[] show) {
			localizedText = NoAlphaColor + localizedText + EndColor;
			for(int i = 0; i < show.Length; ++i) {
				string s = show[i];
				localizedText = localizedText.Replace(s, EndColor + s + NoAlphaColor);
			}
			return localizedText;
		}

		/// <summary>
		/// Hides every brace placeholder, leaving only the surrounding words visible once
		/// formatted.
		/// </summary>
		private string RemoveAll(string localizedText) {
			for(Match match = Regex.Match(localizedText, Pattern); match.Success; match = match.NextMatch()) {
				localizedText = localizedText.Replace(match.Value, NoAlphaColor + match.Value + EndColor);
			}

			return localizedText;
		}

		public void UpdateLayoutAsLocked(int level) {
			this.title.SetParameter(level);
		}
		
		public void SetActive(bool b) {
			this.GameObject.SetActive(b);
		}

		/// <summary>
		/// The animator must be assigned; this call has no null check.
		/// </summary>
		public override void SetTrigger(string reveal) {
			this.animator.SetTrigger(reveal);
		}
	}
}
