/*
 * Shows a skill the entity has not unlocked yet: its name, an "unlocks at level X" line and its
 * icon. It is meant only for levels below the unlock level; otherwise it logs an error and leaves
 * the widget unchanged.
 */
using Brimedor;
using Polyglot;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brimedor.Village.UI {
	public class DisabledEntitySkill: BaseEntitySkill {
		
		public override void UpdateLayout(TrollsModel.Rules.LevelUpgradeRule upgrade, int level) {
			if(level >= upgrade.UnlockLevel) {
				Log.Error("Gui", ErrorCode.Arg_InvalidOption, "Trying to show disabled skill when enabled (upgrade=" + upgrade.Name + ")");
				return;
			}
			
			// Without a localization entry for the name, the description falls back to the literal
			// "NOT_AVAILABLE" text.
			bool hasLocalization = Polyglot.Localization.KeyExist(upgrade.NameLocalizationKey);
			if(hasLocalization) {
				this.title.Key = upgrade.NameLocalizationKey;
				this.desc.text = Localization.GetFormat("UNLOCKS_AT_LEVEL_X", upgrade.UnlockLevel);
			} else {
				this.title.Key = upgrade.NameLocalizationKey;
				this.desc.text = "NOT_AVAILABLE";
			}

			
			var entry = SkillIconRegistry.FindByName(upgrade.IconName);
			if(entry != null) {
				this.image.sprite = entry.Sprite;
				this.image.DeColor = 0;
				this.image.DeColor = 1.0f;
				// Sizes the image to the sprite's texture rect, so the icon shows at its pixel
				// size.
				this.image.rectTransform.sizeDelta = entry.Sprite.textureRect.size;
			}
		}
		
		public void SetActive(bool b) {
			this.GameObject.SetActive(b);
		}
	}
}
