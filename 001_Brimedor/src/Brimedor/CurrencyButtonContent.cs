/*
 * Button and content widgets that show a price in one currency. CurrencyButtonContent turns an
 * upgrade cost, an achievement reward, or a raw currency and amount into a call on its
 * CurrencyContent, and sets the button's interactable state. CurrencyContent shows either the
 * number, a "free" panel or a loading panel, and turns on only the icon that matches the currency.
 */
using System;
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brimedor {

	[Serializable]
	public class CurrencyButtonContent: ButtonContent {
		
		[SerializeField]
		private CurrencyContent currencyCount;

		/// <summary>
		/// The cost comes from Upgrades.Instance.UpgradeCost, and the button is left interactable.
		/// </summary>
		public void UpdateButton(Upgrade data) {
			var cost = Upgrades.Instance.UpgradeCost(data);
			this.UpdateButton(cost.Type, cost.Value);
		}
		
		public void UpdateButton(Currency currency, int cost, bool interactable = true, bool isLoading = false) {
			currencyCount.UpdateLayout(currency, cost, isLoading);
			Button.interactable = interactable;
		}

		public void UpdateButton(Achievements.Achievement achievement) {
			var cost = Achievements.AchievementCurrency(achievement);
			// Interactable follows achievement.Finished, so the button can be pressed only once
			// the achievement is finished.
			this.UpdateButton(cost.Type, cost.Value, achievement.Finished);
		}
		
		public void UpdateButton(CurrencyValue currencyValue, bool interactable = true, bool isLoading = false) {
			this.UpdateButton(currencyValue.Type, currencyValue.Value, interactable, isLoading);
		}
	}
	
	
	[Serializable]
	public class CurrencyContent: ContentPanel {
		
		[SerializeField] private IntLabel label;
		
		[SerializeField] private ContentPanel free;

		[SerializeField] private ContentPanel loading;
		
		[SerializeField] private GameObject gold;
		[SerializeField] private GameObject supply;
		[SerializeField] private GameObject gems;

		public IntLabel Label {
			get { return label; }
			set { label = value; }
		}

		public ContentPanel Free {
			get { return free; }
			set { free = value; }
		}

		public ContentPanel Loading {
			get { return loading; }
			set { loading = value; }
		}

		public void UpdateLayout(CurrencyValue currencyValue, bool isLoading) {
			this.UpdateLayout(currencyValue.Type, currencyValue.Value, isLoading);
		}
		
		/// <summary>
		/// The label shows when cost &gt; 0 and not loading, Free shows when cost &lt;= 0 and not
		/// loading, and Loading shows while loading. For example, cost 0 and not loading hides the
		/// label and shows Free.
		/// </summary>
		public void UpdateLayout(Currency currency, int cost, bool isLoading = false) {
			if(Label != null) {
				Label.Value = cost;
				Label.GameObject.SetActive(cost > 0 && !isLoading);
			} else {
				Log.WarnNullRef("CurrencyContent", "Label", gold);
			}
			
			if(Free.HasContent) {
				Free.SetActive(cost <= 0 && !isLoading);
			}

			if(Loading.HasContent) {
				Loading.SetActive(isLoading);
			}

			switch(currency) {
			case Currency.Gold:
				this.UpdateLayout(true, false, false);
				return;
			case Currency.Supply:
				this.UpdateLayout(false, true, false);
				return;
			case Currency.Gems:
				this.UpdateLayout(false, false, true);
				return;
			// Any other currency hides all three icons.
			default:
				this.UpdateLayout(false, false, false);
				return;
			}
		}

		/// <summary>
		/// Unity's null check skips icons that are not assigned in the inspector.
		/// </summary>
		private void UpdateLayout(bool showGold, bool showSupply, bool showGems) {
			if(gold) {
				gold.SetActive(showGold);
			}
			if(supply) {
				supply.SetActive(showSupply);
			}
			if(gems) {
				gems.SetActive(showGems);
			}
		}
	}
}
