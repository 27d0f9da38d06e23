/*
 * Shows the village overlay content only while the three state machines are all in the states this
 * overlay holds: main village, village-off and settings-off. Any change in those machines
 * recomputes visibility. When shown, the overlay loads the currency scene unless the currency
 * machine is already "On"; when hidden, it moves the currency machine to its off state. Button
 * presses load the settings scene, or the achievements scene after the open-achievement tutorial
 * is finished.
 */
using Polyglot;
using TrollsModel;
using Brimedor;
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class VillageOverlay : Singleton<VillageOverlay> {
    [SerializeField] private GameObject content;
    [SerializeField] private FSMState mainVillage;
    [SerializeField] private FSMState villageOff;
    [SerializeField] private FSMState settingsOff;
    [SerializeField] private FSMState currencyOff;
    [SerializeField] private ButtonContent achievementButton;
    [SerializeField] private ButtonContent settingsButton;
    [SerializeField] private Camera villageCamera;

    public GameObject Content {
        get { return content; }
        set { content = value; }
    }

    public FSMState MainVillage {
        get { return mainVillage; }
        set { mainVillage = value; }
    }
        
    public FSMState VillageOff {
        get { return villageOff; }
    }

    public FSMState SettingsOff {
        get { return settingsOff; }
        set { settingsOff = value; }
    }

    public FSMState CurrencyOff {
        get { return currencyOff; }
        set { currencyOff = value; }
    }

    public ButtonContent AchievementButton {
        get { return achievementButton; }
        set { achievementButton = value; }
    }

    public ButtonContent SettingsButton {
        get { return settingsButton; }
        set { settingsButton = value; }
    }

    public Camera VillageCamera {
        get { return villageCamera; }
        set { villageCamera = value; }
    }

    protected override void Initialize() {
        // One handler serves all three machines; the machine of currencyOff is not listened to.
        FSMService.AddStateChangedListener(OnVillageStateChanged, MainVillage.FSM);
        FSMService.AddStateChangedListener(OnVillageStateChanged, VillageOff.FSM);
        FSMService.AddStateChangedListener(OnVillageStateChanged, SettingsOff.FSM);

        achievementButton.AddListener(OnAchievementButton);
        settingsButton.AddListener(OnSettingsButton);
    }

    private void OnSettingsButton() {
        SceneService.LoadSettings(this);
    }

    private void OnAchievementButton() {
        VillageController.FinishOpenAchievementTutorial();
        SceneService.LoadAchievements(this, VillageCamera);
    }


    private void OnVillageStateChanged(FSMDesc fsm, StateDesc stateDesc) {
        // Only changes in the three watched machines recompute visibility.
        if (VillageOff.FSM != fsm && MainVillage.FSM != fsm && SettingsOff.FSM != fsm) {
            return;
        }
        
        SetContentActive(MainVillage.IsCurrentState, VillageOff.IsCurrentState, SettingsOff.IsCurrentState);
    }

    private void SetContentActive(bool isVillage, bool isVillageOff, bool isSettingsOff) {
        // All three must be current: with main village and village-off current but settings-off
        // not, this is false and the content is hidden.
        bool shouldShowContent = isVillage && isVillageOff && isSettingsOff;
        Content.SetActive(shouldShowContent);

        if (shouldShowContent) {
            // Loading is skipped while the currency machine is already in "On", and going to
            // currencyOff is skipped when it is already current, so repeated state changes neither
            // reload nor re-enter.
            if (!FSMService.IsCurrentState("CurrencyFSM", "On")) {
                SceneService.LoadCurrency(this);    
            }
        } else {
            if (!CurrencyOff.IsCurrentState) {
                FSMService.Go(CurrencyOff);    
            }
        }
    }

    public void ShowArrowAtAchievementButton(TrollsModel.TutorialRules.TutorialActionRule action, string text) {
        if (AchievementButton == null) {
            Log.ErrorNullRef("VillageOverlay", "AchievementButton", this);
            return;
        }
        // Null is passed as the camera here, where the village panels and gizmos pass their own
        // camera.
        AchievementButton.ShowTutorial(null, action, text);
    }

    public void ShowArrowAtSettingsButton(TrollsModel.TutorialRules.TutorialActionRule action, string text) {
        if (SettingsButton == null) {
            Log.ErrorNullRef("VillageOverlay", "SettingsButton", this);
            return;
        }
        SettingsButton.ShowTutorial(null, action, text);
    }
}
