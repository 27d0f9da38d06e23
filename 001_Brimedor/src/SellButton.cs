/*
 * A button that toggles the grid FSM between its normal and sell states. It is usable only when
 * the player's stage progress contains the stage named by SellAvailableAfterStage and no tutorial
 * has disabled it. That availability is re-checked on enable and at each level setup. Every frame,
 * the animator's Active and Selected flags are refreshed from this availability and from the
 * grid's current state.
 */
using JetBrains.Annotations;

using Brimedor;
using Brimedor.StateMachine;
using Brimedor.UI;

using TrollsModel.Rules;

using UnityEngine;

public class SellButton : MonoBehaviour
{
    [SerializeField] private GameObject content;

    [SerializeField] private FSMDesc gridFSM;

    [SerializeField] private StateDesc normalState;

    [SerializeField] private StateDesc sellState;

    [SerializeField] private MegaImage image;

    [SerializeField] private ButtonContent button;

    [SerializeField] private Animator animator;

    [SerializeField] private TutorialElement tutorialElement;

    private bool isActive;
    /// <summary>
    /// Starts true; SetActive(true) sets it to false, so passing true blocks the button.
    /// </summary>
    private bool isTutorialActive = true;

    public MegaImage Image
    {
        get { return image; }
        set { image = value; }
    }

    public ButtonContent Button
    {
        get { return button; }
        set { button = value; }
    }

    public Animator Animator
    {
        get { return animator; }
        set { animator = value; }
    }

    public TutorialElement TutorialElement
    {
        get { return tutorialElement; }
        set { tutorialElement = value; }
    }

    [UsedImplicitly]
    public void Start()
    {
        animator.SetBool("CanAfford", true);
        Button.SetListener(OnClick);
        // Removing first keeps a single subscription if Start runs again.
        Stage.LevelSetupEvent -= OnLevelSetup;
        Stage.LevelSetupEvent += OnLevelSetup;
    }

    [UsedImplicitly]
    public void OnEnable()
    {
        CacheIsActive();
        Image.Update();
    }

    private void OnLevelSetup(LevelRule levelDesc)
    {
        CacheIsActive();
    }

    private void CacheIsActive()
    {
        // Without a Stage, the previously cached value stays.
        if (!PausableSingleton<Stage>.HasInstance())
        {
            return;
        }

        isActive = Singleton<GameProgress>.Instance.Data.Stages.ContainsKey(Rules.Settings.Battle.SellAvailableAfterStage);
    }

    [UsedImplicitly]
    public void Update()
    {
        animator.SetBool("Active", isActive && isTutorialActive);
        animator.SetBool("Selected", gridFSM.CurrentState == sellState);
    }

    [UsedImplicitly]
    public void OnClick()
    {
        if (isActive && isTutorialActive)
        {
            // Each click flips between sellState and normalState; from any other state it goes to
            // sellState.
            FSMService.Go(gridFSM, gridFSM.CurrentState == sellState ? normalState : sellState);
        }
    }

    public void SetActive(bool active)
    {
        isTutorialActive = !active;
    }
}
