using System;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor {
	/// <summary>
	/// An amount with the icon of its currency; only the icon of the shown currency is active.
	/// </summary>
	[Serializable]
	public class ResourceContent: ContentPanel {

		[SerializeField] private IntLabel label;

		[SerializeField] private GameObject gold;
		[SerializeField] private GameObject supply;
		[SerializeField] private GameObject gems;
		[SerializeField] private GameObject tickets;

		/// <summary>
		/// The icon of the shown currency (where a harvest effect starts), else the content.
		/// </summary>
		public Transform ActiveResource { get; private set; }

		public void Update(Achievements.Achievement achievement, bool showAmount) {
			CurrencyValue value = Achievements.AchievementCurrency(achievement);
			this.Update(value.Type, value.Value, showAmount);
		}

		public void Update(Currency currency, int amount, bool showAmount) {
			label.Value = amount;
			label.GameObject.SetActive(showAmount);

			ActiveResource = Transform;
			this.Show(gold, currency == Currency.Gold);
			this.Show(supply, currency == Currency.Supply);
			this.Show(gems, currency == Currency.Gems);
			this.Show(tickets, currency == Currency.Tickets);
		}

		private void Show(GameObject icon, bool show) {
			// Unassigned icons are skipped, so a prefab may omit any of them.
			if(icon) {
				icon.SetActive(show);
				if(show) {
					ActiveResource = icon.transform;
				}
			}
		}
	}
}
