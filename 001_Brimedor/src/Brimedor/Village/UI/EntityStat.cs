/*
 * One stat row: a localized name, an icon from StatSpriteRegistry, the current value and an
 * optional bonus value. Its transparency goes through the CanvasGroup, and it has an optional
 * animator trigger.
 */
using Brimedor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Polyglot;

namespace Brimedor.Village.UI {
	public class EntityStat: BehaviourExt {
		
		[SerializeField] private LocalizedText nameText;
		[SerializeField] private Image image;
		[SerializeField] private FloatLabel value;
		[SerializeField] private FloatLabel bonusValue;
		[SerializeField] private Animator animator;
		[SerializeField] private CanvasGroup canvasGroup;

		public CanvasGroup CanvasGroup {
			get { return canvasGroup; }
			set { canvasGroup = value; }
		}

		public float Alpha {
			get { return CanvasGroup.alpha; }
			set { CanvasGroup.alpha = value; }
		}

		public void UpdateLayout(TrollsModel.Rules.LevelStatRule stat, bool showBonusValue) {
			nameText.Key = stat.NameLocalizationKey;
			value.Value = stat.Value;
			
			var entry = StatSpriteRegistry.FindByName(stat.IconName);
			// A missing registry entry clears the sprite rather than keeping the previous one.
			image.sprite = entry != null ? entry.Sprite : null;
			image.SetNativeSize();

			if(bonusValue != null) {
				// The bonus shows Delta only when the stat has ShowDelta and the caller asks for
				// it; otherwise it shows 0.
				float nextUpgradeValue = stat.ShowDelta && showBonusValue ? stat.Delta : 0;
				bonusValue.Value = nextUpgradeValue;
			}
		}

		public void SetActive(bool b) {
			this.GameObject.SetActive(b);
		}
		
		public void SetTrigger(string reveal) {
			if(animator != null) {
				animator.SetTrigger(reveal);
			}
		}
	}
}
