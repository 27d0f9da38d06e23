/*
 * An asset for one state of a machine, holding the states it may move to and the flags active
 * while it is current. FSMDesc.CanGo consults Transitions when transitions are restricted, and
 * FSMService compares Flags between the old and new states to raise flag events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.StateMachine
{
  public class StateDesc : ScriptableObject
  {
    [SerializeField]
    private List<StateDesc> transitions;

    public List<StateDesc> Transitions
    {
      get
      {
        return transitions;
      }

      set
      {
        transitions = value;
      }
    }
    
    [SerializeField]
    private List<FlagDesc> flags;

    public List<FlagDesc> Flags
    {
      get
      {
        return flags;
      }

      set
      {
        flags = value;
      }
    }

    [System.NonSerialized]
    private string cachedName;

    public string Name
    {
      get
      {
        // The name is cached on first read, as in FSMDesc, and the setter keeps the name and the
        // cache in step.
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

    public bool HasTransition(StateDesc state)
    {
      // Membership is by reference, and the list must be non-null.
      return transitions.Contains(state);
    }

    public bool HasFlag(FlagDesc flag)
    {
     return Flags.Contains(flag);
    }
  }
}
