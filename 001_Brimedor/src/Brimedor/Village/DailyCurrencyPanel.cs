/*
 * Shows the day's gem amount and, on a button press, finishes a guide tutorial for this location,
 * plays the harvest effect, collects the gems and steps back in the state stack. The close button
 * is hidden at initialization.
 */
using Brimedor;
using Brimedor.StateMachine;
using Polyglot;
using UnityEngine;

namespace Brimedor.Village
{
	public class DailyCurrencyPanel : StateDialogSingleton<DailyCurrencyPanel>
	{
		[SerializeField] private ButtonContent button;
		[SerializeField] private CurrencyContent currency;
		[SerializeField] private FSMState offState;
		[SerializeField] private Transform infront;

		protected override void Initialize() {
			base.Initialize();
			CloseButton.SetActive(false);
		}

		protected override void Open() {
			this.currency.UpdateLayout(TrollsModel.Rules.Currency.Gems, DailyGems.Amount);
			this.button.SetListener(OnButtonClick);
			base.Open();
		}

		private void OnButtonClick() {
			Tutorials.FinishTutorialGuide(Location);

			// The effect uses DailyGems.Amount as read before DailyGems.Collect runs on the next
			// line.
			HarvestingEffectManager.Instance.Harvest(infront, button.Transform, new CurrencyValue(TrollsModel.Rules.Currency.Gems, DailyGems.Amount));
			DailyGems.Collect();

			FSMService.GoBackInStack();
		}
	}
}
