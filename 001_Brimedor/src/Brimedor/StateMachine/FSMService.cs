/*
 * A static registry and driver for every FSMDesc asset. Initialize loads all FSMDesc assets under
 * Resources "FSM" at startup, and lookups then go by name. The Go overloads resolve names to
 * descriptors and states and all end in Go(FSMDesc, StateDesc, string). That method validates the
 * request, resets child machines whose parent is the state being left, and switches state. It then
 * raises StateChanged and a FlagChanged event for each flag removed or added. Stack navigation
 * through FSMStack returns popped machines to their default states. Listeners are held in public
 * static delegates shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Scripting;
using Debug = UnityEngine.Debug;

namespace Brimedor.StateMachine
{
  public static class FSMService
  {
    public static Action<FSMDesc, StateDesc> StateChanged;
    public static Action<FlagDesc, bool> FlagChanged;

    [NonSerialized]
    private static List<FSMDesc> fsmDescriptors;

    public static List<FSMDesc> FSMDescs
    {
      get
      {
        return fsmDescriptors;
      }

      set
      {
        fsmDescriptors = value;
      }
    }

    [UsedImplicitly]
    [RuntimeInitializeOnLoadMethod]
    public static void Initialize()
    {
      // This runs automatically at load; FSMByName and ResetChildren enumerate this list, so they
      // cannot run before it exists.
      FSMDesc[] fsms = Resources.LoadAll<FSMDesc>("FSM");
      FSMDescs = new List<FSMDesc>();
      FSMDescs.AddRange(fsms);
    }

    public static FSMDesc FSMByName(string fsmName)
    {
      FSMDesc fsm;
      // ReSharper disable once LoopCanBePartlyConvertedToQuery
      for (var i = FSMDescs.GetEnumerator();
        i.MoveNext();
        )
      {
        fsm = i.Current;
        if (fsm == null)
        {
          continue;
        }

        if (fsm.Name == fsmName)
        {
          return fsm;
        }
      }

      return null;
    }

    public static StateDesc CurrentState(string fsmName)
    {
      FSMDesc fsm = FSMByName(fsmName);
      return fsm != null ? fsm.CurrentState : null;
    }

    public static bool IsCurrentState(string fsmName, params string[] stateName)
    {
      // An empty name list never matches; for example, IsCurrentState("Menu", "Shop", "Map") is
      // true when Menu's current state is named Shop or Map.
      if (stateName == null || stateName.Length == 0)
      {
        return false;
      }

      var cur = CurrentState(fsmName);
      return cur != null && stateName.Contains(cur.Name);

    }
    public static void AddStateChangedListener(Action<FSMDesc, StateDesc> listener, FSMDesc fsm)
    {
      // Removing before adding keeps a listener from being registered twice when this is called
      // repeatedly.
      StateChanged -= listener;
      StateChanged += listener;

      if (fsm == null)
      {
        Log.WarnNullRef("FSM", "FSMDescriptor");
        return;
      }

      // The new listener is called at once with the machine's current state so it can sync without
      // waiting for the next change; with a null fsm it is still registered but not called.
      listener(fsm, fsm.CurrentState);
    }

    public static void AddStateChangedListener(Action<FSMDesc, StateDesc> listener)
    {
      StateChanged -= listener;
      StateChanged += listener;
    }

    public static void AddFlagChangedListener(Action<FlagDesc, bool> listener)
    {
      FlagChanged -= listener;
      FlagChanged += listener;
    }
    
    public static void Go(FSMState fsmState)
    {
      // The caller's stack trace is passed on as the history string that ChangeState receives.
      Go(fsmState.FSM, fsmState.State, new StackTrace().ToString());
    }

    public static bool Go(string fsmName, string stateName)
    {
      var fsmDesc = FSMByName(fsmName);
      return Go(fsmDesc, stateName);
    }

    public static bool Go(FSMDesc fsm, string stateName)
    {
      if (fsm == null)
      {
        Log.ErrorNullRef("FSM", "fsm");
        return false;
      }

      var stateDesc = fsm.StateByName(stateName);
      string history = string.Empty;
      return Go(fsm, stateDesc, history);
    }

    public static void GoBackInStack()
    {
      // The top entry is popped and its machine returned to default, then the machine of the new
      // top entry is moved back to its recorded state if it has left it. Example: with [A->Shop,
      // B->Inventory], B goes to its default and A is put back in Shop.
      PopStack();
      FSMStack.Entry entry = FSMStack.Peek();
      if (entry == null)
      {
        return;
      }

      FSMState fsmState = entry.FSMState;
      if (fsmState == null)
      {
        Log.WarnNullRef("FSM", "state");
        return;
      }

      if (fsmState.FSM.CurrentState != fsmState.State)
      {
        Go(fsmState.FSM, fsmState.State);
      }

    }

    public static void PopStack()
    {
      FSMState fsm = FSMStack.Pop();
      // The popped machine is sent to its default state unless it is already there.
      if (fsm != null && !fsm.FSM.IsInDefaultState)
      {
        Go(fsm.FSM, fsm.FSM.DefaultState);
      }
    }

    public static bool Go(FSMDesc fsm, StateDesc newState, string history = null)
    {
      if (fsm == null)
      {
        Log.ErrorNullRef("FSM", "fsm");
        return false;
      }

      if (newState == null)
      {
        Log.ErrorNullRef("FSM", "newState");
        return false;
      }

      StateDesc prevState = fsm.CurrentState;
      // When the machine is already in the target state, or CanGo refuses, it returns false and
      // raises no events.
      if (prevState == newState)
      {
        return false;
      }

      if (!fsm.CanGo(prevState, newState))
      {
        return false;
      }

      StateDesc oldState = prevState;
      // Children of the state being left are reset before the switch, so their events fire before
      // this machine's StateChanged.
      ResetChildren(oldState);
      fsm.ChangeState(newState, history);

      if (StateChanged != null && oldState != newState)
      {
        StateChanged(fsm, newState);
      }

      // The two passes compare flag lists, and flags in both raise nothing. Example: old {A,B} and
      // new {B,C} give FlagChanged(A,false) then FlagChanged(C,true). Both lists must be non-null.
      for (int i = 0; i < oldState.Flags.Count; i++)
      {
        var flag = oldState.Flags[i];
        // flag is not included in new state?
        if (!fsm.CurrentState.HasFlag(flag))
        {
          // flag removed
          if (FlagChanged != null)
          {
            FlagChanged(flag, false);
          }
        }
      }

      for (int i = 0; i < fsm.CurrentState.Flags.Count; i++)
      {
        var flag = fsm.CurrentState.Flags[i];
        // flag was included in previous state?
        if (!oldState.HasFlag(flag))
        {
          // flag added
          if (FlagChanged != null)
          {
            FlagChanged(flag, true);
          }
        }
      }

      return true;
    }

    private static void ResetChildren(StateDesc prevState)
    {
      // Each machine whose Parent is the state being left is reset through Go, which in turn
      // resets that machine's own children, so grandchildren are reset too.
      for (int i = 0; i < FSMDescs.Count; i++)
      {
        FSMDesc desc = FSMDescs[i];
        if (desc.Parent != prevState)
        {
          continue;
        }

        desc.ResetState();
      }
    }
    
    public static void ClearStack()
    {
      if (FSMStack.Count == 0)
      {
        return;
      }

      // The stack is emptied from the top down, and each popped machine not already in its default
      // state is sent there.
      while (FSMStack.Count > 0)
      {
        FSMState fsm = FSMStack.Pop();
        if (fsm != null && !fsm.FSM.IsInDefaultState)
        {
          Go(fsm.FSM, fsm.FSM.DefaultState);
        }
      }
    }
  }
}
