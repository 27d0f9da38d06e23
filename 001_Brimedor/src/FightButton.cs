/*
 * Starts the stage on a fight-button click when the player has enough supply or the level is a
 * tutorial. Otherwise it opens the missing-currency screen for the shortfall, handing it
 * StartPlaying as the callback. Starting fades to black through ArmySelection, then completes the
 * army start tutorial step if that step is current.
 */
using JetBrains.Annotations;
using Brimedor;
using Brimedor.Army;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class FightButton : BehaviourExt {

	[SerializeField]
	private ButtonContent button;

	public TutorialElement TutorialElement {
		get { return button.TutorialElement; }
	}

	[UsedImplicitly]
	public void Start() {
		button.SetListener(OnClick);
	}

	private void OnClick() {
		Singleton<Sound>.Instance.PlayFightButton();
		int currentSupply = Currencies.Get(Currency.Supply);
		if (HasSupply(currentSupply) || Levels.IsTutorial(PausableSingleton<Stage>.Instance.LevelRule)) {
			StartPlaying();
		}
		else {
			// Requests only the difference: a cost of 10 with 4 supply asks for 6.
			SceneService.LoadMissingCurrency(this, new CurrencyValue() { Value = LoginServer.Stage.SupplyCost - currentSupply, Type = Currency.Supply}, StartPlaying );
		}
	}

	private static bool HasSupply(int supplyCount)
	{
		return supplyCount >= LoginServer.Stage.SupplyCost;
	}

	private void StartPlaying() {
		StartCoroutine( Singleton<ArmySelection>.Instance.FadeToBlackAndPlay( FinishStartStageTutorial ) );
	}

	private static void FinishStartStageTutorial() {
		if ( Tutorials.IsCurrentTutorialActionId( LocationType.Army, TrollsModel.TutorialRules.ActionId.Start ) ) {
			Tutorials.FinishCurrentTutorial();
		}
	}
}
