/*
 * Shows or hides a list of GameObjects depending on whether the configured machines are in one of
 * their listed states. Awake validates the setup, subscribes to FSMService.StateChanged and
 * applies each machine's current state at once. Each later change for a listed machine sets all
 * objects active only if the new state is in that machine's list. UpdatePanel swaps the targets
 * for a single panel and applies the states again.
 */
using System.Collections.Generic;
using Brimedor.StateMachine;
using UnityEngine;

namespace Brimedor.StateMachine
{
  public class SetActiveOnStateChanged : BehaviourExt
  {
    [SerializeField]
    private List<FSMStates> fsmStates;

    [SerializeField]
    private bool debug;

    [SerializeField]
    private List<GameObject> gameObjects = new List<GameObject>();
    
    public override void Awake()
    {
      base.Awake();
      VerifyStates();

      FSMService.AddStateChangedListener(OnStateChanged);
      for (int i = 0; i < fsmStates.Count; i++)
      {
        FSMStates fsm = fsmStates[i];
        OnStateChanged(fsm.FSM, fsm.FSM.CurrentState);
      }
    }


    /// <summary>
    /// This only logs warnings; null entries stay in the lists.
    /// </summary>
    private void VerifyStates()
    {
      for (int i = 0; i < fsmStates.Count; i++)
      {
        FSMStates fsm = fsmStates[i];
        if (fsm.FSM == null)
        {
          Log.WarnNullRef("States", "a fsm in ActiveInStates is null [" + i + "]", this);
        }

        for (int j = 0; j < fsm.States.Count; j++)
        {
          StateDesc state = fsm.States[j];
          if (state == null)
          {
            Log.WarnNullRef("States", "a state in ActiveInStates is null [" + i + "][" + j + "]", this);
          }
        }
      }
    }
    
    private void OnStateChanged(FSMDesc fsmDescriptor, StateDesc toState)
    {
      // With no target objects, state changes are ignored.
      if (gameObjects == null || gameObjects.Count == 0)
      {
        return;
      }

      // If several entries name the same machine, each one sets the objects, so the last matching
      // entry decides the result.
      for (int i = 0; i < fsmStates.Count; i++)
      {
        FSMStates state = fsmStates[i];

        if (state.FSM != fsmDescriptor)
        {
          continue;
        }

        var isInState = state.States.Contains(toState);
        SetActive(isInState);
      }
    }

    private void SetActive(bool toggle)
    {
      for (int i = 0; i < gameObjects.Count; i++)
      {
        GameObject go = gameObjects[i];
        go.SetActive(toggle);
      }
    }

    public void UpdatePanel(GameObject panel)
    {
      // The previous targets are dropped without being changed, and only the new panel follows the
      // states from here on.
      gameObjects = new List<GameObject> { panel };
      for (int i = 0; i < fsmStates.Count; i++)
      {
        FSMStates fsm = fsmStates[i];
        OnStateChanged(fsm.FSM, fsm.FSM.CurrentState);
      }

    }
  }
}
