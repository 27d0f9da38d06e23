/*
 * A button that forwards each click to every configured FSMState in list order, passing itself as
 * the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.StateMachine
{
  public class SetStatesOnClick : AbstractButton
  {
    [SerializeField]
    private List<FSMState> fsmStates;

    protected override void OnClick()
    {
      for (int i = 0; i < fsmStates.Count; i++)
      {
        FSMState state = fsmStates[i];
        state.OnClick(this);
      }
    }
  }
}
