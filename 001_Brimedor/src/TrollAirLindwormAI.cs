/*
 * Switches a lindworm between ground and air forms. Advance checks whether the air attack is valid
 * and starts a transition coroutine when the form should change. The coroutine swaps the enabled
 * attack, plays the transition clip and sets the matching idle clip. The unit starts on the ground
 * with the air attack removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrollsModel.Rules;

public class TrollAirLindwormAI : TrollAI {
  public AnimationClip ToAir;
  public AnimationClip ToGround;
  public AnimationClip AirIdle;
  public AnimationClip GroundIdle;
  public string GroundAttackTag;
  public string AirAttackTag;
  enum AIState { Ground, Air, Transition }
  AIState state = AIState.Ground; // default
  Ability groundAttack;
  Ability airAttack;

  protected override void Start() {
    base.Start();
    groundAttack = GetAbility(GroundAttackTag);
    airAttack = GetAbility(AirAttackTag);
    // Removal happens after base.Start, so the air attack is fetched but disabled until the first
    // switch to air.
    RemoveAbility(airAttack);
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Air:
        // IsValid is queried on the air attack even while it is removed, which is how both
        // directions are decided.
        if (!airAttack.IsValid()) {
          StartPausableCoroutine(SwitchState(AIState.Ground));
        }
        break;
      case AIState.Ground:
        if (airAttack.IsValid()) {
          StartPausableCoroutine(SwitchState(AIState.Air));
        }
        break;
    }
    base.Advance();
  }

  IEnumerator SwitchState(AIState toState) {
    // Setting Transition at once stops Advance from starting a second coroutine, since Transition
    // has no case.
    state = AIState.Transition;

    while (Unit.Locked || Unit.Stunned) {
      yield return null;
    }
    Ability disableAbility = toState == AIState.Air ? groundAttack : airAttack;
    Ability enableAbility = toState == AIState.Air ? airAttack : groundAttack;
    AnimationClip transition = toState == AIState.Air ? ToAir : ToGround;
    AnimationClip idle = toState == AIState.Air ? AirIdle : GroundIdle;
    Unit.Lock();
    RemoveAbility(disableAbility);
    Settings.PlayAnimation(transition, 0);
    // The new attack is enabled only after the full transition clip has played.
    yield return WaitForSeconds(transition.length);
    Settings.PausableAnimation.Idle = idle;
    AddAbility(enableAbility);
    Unit.UnLock();
    state = toState;
  }
}
