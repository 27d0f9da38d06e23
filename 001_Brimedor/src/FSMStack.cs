/*
 * A global stack of FSMState entries, each with an optional context object, used by FSMService
 * navigation. Push ignores a state that is already present anywhere, so each state appears at most
 * once. Pop and Peek work on the last entry and return null or false when the stack is empty.
 * GetContext finds a state's context at any position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimedor.StateMachine;

public static class FSMStack
{
    public class Entry
    {
        public readonly FSMState FSMState;
        public readonly object Context;

        public Entry(FSMState fsmState, object context)
        {
            FSMState = fsmState;
            Context = context;
        }

        public override string ToString()
        {
            return FSMState + " [" + Context + "]";
        }
    }

  public static readonly List<Entry> Stack = new List<Entry>();

  public static int Count
  {
    get
    {
      return Stack.Count;
    }
  }

  public static void Push(FSMState fsm, object context)
  {
    // FSMState already in stack?
    if (Stack.Any(entry => entry.FSMState == fsm))
    {
      return;
    }

    Stack.Add(new Entry(fsm, context));
  }

  public static FSMState Pop()
  {
    if (Stack.Count == 0)
    {
      return null;
    }

    // The last list element is the top of the stack, so removing at Count - 1 keeps the other
    // entries in order.
    var fsm = Stack.Last().FSMState;
    Stack.RemoveAt(Stack.Count - 1);
    return fsm;
  }

  public static bool Pop(out FSMState fsm, out object context)
  {
    fsm = null;
    context = null;

    if (Stack.Count == 0)
    {
      return false;
    }

    Entry entry = Stack.Last();
    fsm = entry.FSMState;
    context = entry.Context;
    Stack.RemoveAt(Stack.Count - 1);
    return true;
  }

  public static object GetContext(FSMState state)
  {
    if (Stack.Count == 0)
    {
      return null;
    }

    Entry entry = Stack.FindFirstOrDefault(s => s.FSMState == state);
    if (entry == null)
    {
      return null;
    }

    return entry.Context;
  }

  public static Entry Peek()
  {
    if (Stack.Count == 0)
    {
      return null;
    }

    return Stack.Last();
  }

  public static bool Contains(FSMState fsmState)
  {
    return Stack.FindAny(s => s.FSMState == fsmState);
  }
  public static string PrintStack()
  {
    StringBuilder sb = new StringBuilder();
    foreach (var e in Stack)
    {
      // Each line reads machine->state [context], listed from bottom to top.
      sb.AppendLine(e.FSMState.FSM + "->" + e.FSMState.State + " [" + e.Context + "]");  
    }

    return sb.ToString();
  }
}
