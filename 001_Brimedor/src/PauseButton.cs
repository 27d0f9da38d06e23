/*
 * A pause button that is clickable only in the play state. It loads the pause scene from a click,
 * from an application pause or from Escape.
 */
using JetBrains.Annotations;

using Brimedor;
using Brimedor.StateMachine;

using UnityEngine;

public class PauseButton : AbstractButton
{
    [SerializeField] private FSMState play;

    [SerializeField] private FSMState pause;

    [SerializeField] private GameObject content;

    private bool isActive = true;

    private bool IsActive
    {
        // True only when a Stage exists, that Stage has a generated level, and the last call to
        // SetActive passed true.
        get { return PausableSingleton<Stage>.HasInstance() && PausableSingleton<Stage>.Instance.GeneratedLevel != null && isActive; }
    }

    [UsedImplicitly]
    public void OnApplicationPause(bool isPausing)
    {
        if (isPausing)
        {
            // Going to the background reuses OnClick, so the game pauses only while play is the
            // current state.
            OnClick();
        }
    }

    [UsedImplicitly]
    public void Update()
    {
        // Re-read every frame so the button tracks the play state.
        Interactable = play.IsCurrentState;

        // Escape opens the pause scene during play and otherwise closes a dialog popup.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (play.IsCurrentState)
            {
                SceneService.LoadPause(this, null, null);
            }
            else
            {
                Singleton<PopupService>.Instance.CloseDialogPopup();
            }
        }
    }

    protected override void OnClick()
    {
        if (!play.IsCurrentState)
        {
            return;
        }

        SceneService.LoadPause(this, null, null);
    }

    public void SetActive(bool active)
    {
        isActive = active;
        // Stores the request, but shows the content only if IsActive holds right now; a later
        // Stage change does not re-run this check.
        content.SetActive(IsActive);
    }
}
