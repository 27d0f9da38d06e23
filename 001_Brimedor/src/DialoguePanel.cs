/*
 * Runs dialogues one bubble at a time. Play raises Started and switches DialogueFSM to On. It then
 * steps through the bubbles unless FastSkip is set, switches the FSM Off and raises Finished. Each
 * bubble waits for a click or a press release, which sets a shared flag that the playback loop
 * clears. A dialogue set in the inspector plays on Start once PrefabCache exists, and any level
 * end forces the FSM Off.
 */
using Brimedor;
using Brimedor.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

public class DialoguePanel : Singleton<DialoguePanel>
{
    [SerializeField]
    private DialogueDesc currentDialogue;

    /// <summary>
    /// Index of the bubble being shown; it is reset to 0 at the start of each playback.
    /// </summary>
    private int currentBubbleIndex;
    /// <summary>
    /// Set by OnClick or by a press release; PlayDialogue waits on it and clears it after each
    /// bubble.
    /// </summary>
    private bool screenClicked;

    public static event Action<DialogueDesc> Started;
    public static event Action<DialogueDesc> Finished;

    public DialogueDesc CurrentDialogue
    {
        get { return currentDialogue; }
        set { currentDialogue = value; }
    }

    /// <summary>
    /// Waits frame by frame for PrefabCache, because the preload step uses its instance. This path
    /// calls PlayDialogue directly, so Started, Finished and the FSM switch are skipped.
    /// </summary>
    public IEnumerator Start()
    {
        while (!Singleton<PrefabCache>.HasInstance())
        {
            yield return null;
        }

        if (currentDialogue != null)
        {
            yield return StartCoroutine(PlayDialogue(currentDialogue));
        }
    }

    public void OnEnable()
    {
        // Unsubscribing first keeps repeated enables from registering the handler twice.
        Stage.LevelEndedEvent -= OnLevelEnded;
        Stage.LevelEndedEvent += OnLevelEnded;
    }

    public void OnDisable()
    {
        Stage.LevelEndedEvent -= OnLevelEnded;
    }

    private void OnLevelEnded(LevelRule levelDesc, LevelEndType levelEndType)
    {
        FSMService.Go("DialogueFSM", "Off");
    }

    public void OnClick()
    {
        screenClicked = true;
    }

    public void OnPress(bool isPressed)
    {
        // Only the release counts, so one full press and release advances exactly one bubble.
        if (isPressed == false)
        {
            screenClicked = true;
        }
    }

    public IEnumerator Play(DialogueDesc desc)
    {
        if (desc == null)
        {
            Log.ErrorNullRef("Dialogue", "desc", this);
            yield break;
        }
        if (Started != null)
        {
            Started(desc);
        }

        FSMService.Go("DialogueFSM", "On");

        // With FastSkip no bubbles are shown, but the FSM still goes On and then Off, and both
        // events still fire.
        if (!Singleton<DebugSettings>.Instance.FastSkip)
        {
            yield return StartCoroutine(PlayDialogue(desc));
        }

        Close();
        if (Finished != null)
        {
            Finished(desc);
        }
    }

    public static void Close()
    {
        FSMService.Go("DialogueFSM", "Off");
    }

    private IEnumerator PlayDialogue(DialogueDesc desc)
    {
        // Cleared first so that a click made before playback cannot skip the first bubble.
        screenClicked = false;

        if (desc == null)
        {
            Log.Error("Dialogue", ErrorCode.OBJECT_NOT_FOUND, "Tried play a Dialogue that is null", this);
            yield break;
        }
        currentBubbleIndex = 0;
        CurrentDialogue = desc;

        HideAllBubbles();
        // Every bubble's character prefab is loaded into the cache before the first bubble is
        // shown.
        yield return StartCoroutine(PreLoadCharacters());

        while (true)
        {
            if (currentBubbleIndex < CurrentDialogue.Bubbles.Count)
            {
                DialogueBubble previousBubble = null;

                if (currentBubbleIndex > 0)
                {
                    previousBubble = CurrentDialogue.Bubbles[currentBubbleIndex - 1];
                }

                DialogueBubble bubble = CurrentDialogue.Bubbles[currentBubbleIndex];
                // Animates only when the speaker changes: on the first bubble, or when the side or
                // the unit differs from the previous bubble. Two bubbles in a row from the same
                // unit and side show the second without animation.
                ShowBubble(
                        bubble,
                        (previousBubble == null) || (previousBubble.Side != bubble.Side) || (previousBubble.UnitDesc != bubble.UnitDesc)
                );

                while (!screenClicked)
                {
                    yield return null;
                }

                screenClicked = false;
                currentBubbleIndex++;
            }
            else
            {
                break;
            }
        }

        HideAllBubbles();
    }

    private IEnumerator PreLoadCharacters()
    {
        var index = 0;

        while (index < CurrentDialogue.Bubbles.Count)
        {
            DialogueBubble bubble = CurrentDialogue.Bubbles[index];
            // Bubbles with no unit or an empty prefab name are skipped; each remaining prefab load
            // is awaited before the next one starts.
            if (bubble != null && bubble.UnitDesc != null && !string.IsNullOrEmpty(bubble.UnitDesc.PrefabName))
            {
                yield return StartCoroutine(Singleton<PrefabCache>.Instance.LoadPrefabAsyncIntoCache(bubble.UnitDesc.PrefabName));
            }
            index++;
        }
    }

    private void HideAllBubbles()
    {
    }

    private void ShowBubble(DialogueBubble bubble, bool animate)
    {
    }
}
