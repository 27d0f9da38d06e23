/*
 * A ScriptableObject asset that describes one state machine: its states, its initial state, an
 * optional parent state, and whether transitions are unrestricted. The design lives in serialized
 * fields. Current and previous state are NonSerialized runtime fields, and CurrentState falls back
 * to the initial state when it is unset. FSMService drives transitions: it checks CanGo and then
 * calls ChangeState. ResetState routes back through FSMService.Go so that listeners are notified.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.StateMachine
{
  public class FSMDesc : ScriptableObject
  {
    [NonSerialized]
    private string cachedName;
        
    public string Name
    {
      get
      {
        // The Unity object name is cached on first read, and the setter updates both the name and
        // the cache so they stay in step; an empty name is read again each time.
        if (string.IsNullOrEmpty(cachedName))
        {
          cachedName = name;
        }

        return cachedName;
      }

      set
      {
        name = value;
        cachedName = value;
      }
    }

    [SerializeField]
    private StateDesc parent;

    public StateDesc Parent
    {
      get
      {
        return parent;
      }

      set
      {
        parent = value;
      }
    }

    [SerializeField]
    private StateDesc initialState;

    public StateDesc InitialState
    {
      get
      {
        return initialState;
      }

      set
      {
        initialState = value;
      }
    }

    public StateDesc DefaultState
    {
      get
      {
        return InitialState;
      }
    }

    [SerializeField]
    private bool allowAllTransitions = true;

    public bool AllowAllTransitions
    {
      get
      {
        return allowAllTransitions;
      }

      set
      {
        allowAllTransitions = value;
      }
    }

    [SerializeField]
    private List<StateDesc> states;

    public List<StateDesc> States
    {
      get
      {
        return states;
      }

      set
      {
        states = value;
      }
    }

    [NonSerialized]
    private StateDesc previousState;

    public StateDesc PreviousState
    {
      get
      {
        return previousState;
      }

      set
      {
        previousState = value;
      }
    }
        
    [NonSerialized]
    private StateDesc currentState;

    public StateDesc CurrentState
    {
      get
      {
        // currentState is not serialized, so it is null after loading, and the first read sets it
        // to initialState.
        if (currentState == null)
        {
          currentState = initialState;
        }

        return currentState;
      }

      private set
      {
        currentState = value;
      }
    }

    public List<FlagDesc> CurrentFlags
    {
      get
      {
        return CurrentState != null ? CurrentState.Flags : null;
      }
    }

    public string CurrentStateName
    {
      get
      {
        return CurrentState != null && !string.IsNullOrEmpty(CurrentState.Name) ? CurrentState.Name : null;
      }
    }

    public bool IsInDefaultState
    {
      get
      {
        return CurrentState == DefaultState;
      }
    }

    public void ChangeState(StateDesc stateDesc, string history)
    {
      // The state being left is recorded before switching; no transition rule is checked here,
      // because FSMService.Go calls CanGo first.
      PreviousState = CurrentState;
      CurrentState = stateDesc;
    }

    public void ResetState()
    {
      // Going through FSMService.Go instead of setting the field resets child machines and raises
      // StateChanged and flag events. It does nothing when the machine is already in its initial
      // state.
      if (CurrentState != initialState)
      {
        FSMService.Go(this, initialState);
      }
    }

    public StateDesc StateByName(string stateName)
    {
      // The first state with a matching Name wins if names repeat; when none matches, an error is
      // logged and null is returned.
      StateDesc state = States.FindFirstOrDefault(s => s.Name == stateName);
      if (state != null)
      {
        return state;
      }

      Log.ErrorNullRef("FSM", stateName + " in " + this + ".");
      return null;
    }

    public bool CanGo(StateDesc fromState, StateDesc toState)
    {
      // With allowAllTransitions, which defaults to true, every pair is allowed, null states
      // included; otherwise fromState must list toState in its Transitions.
      if (allowAllTransitions)
      {
        return true;
      }

      // A null state on either side logs an error and yields false.
      if (fromState != null)
      {
        if (toState != null)
        {
          return fromState.HasTransition(toState);
        }

        Log.ErrorNullRef("FSM", "state '" + toState);
      }
      else
      {
        Log.ErrorNullRef("FSM", "state '" + fromState);
      }

      return false;
    }

    public bool HasFlag(FlagDesc flagDesc)
    {
      return CurrentState.HasFlag(flagDesc);
    }
  }
}
