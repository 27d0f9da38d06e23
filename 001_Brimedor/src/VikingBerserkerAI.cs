/*
 * Turns a viking berserk once its health falls below 65%. The normal attack is removed at once.
 * After its cast has finished and the unit is free, a visual switch plays, OnBuff is called and
 * the berserk attack is enabled.
 */
using UnityEngine;
using System.Collections;

public class VikingBerserkerAI : VikingAI {

  public string NormalAttackTag;
  public string AttackBerserkTag;

  Ability attackBerserk;
  Ability normalAttack;

  enum AIState { Normal, Transition, Berserk }
  AIState state = AIState.Normal; // default

  protected override void Start() {
    base.Start();
    normalAttack = GetAbility(NormalAttackTag);
    attackBerserk = GetAbility(AttackBerserkTag);
    RemoveAbility(attackBerserk);
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Normal:
        if (Unit.HealthPercent < 0.65f) {
          StartPausableCoroutine(SwitchState());
        }
        break;
    }
    base.Advance();
  }

  IEnumerator SwitchState() {
    // Leaving Normal at once keeps Advance from starting this coroutine again on later ticks.
    state = AIState.Transition;
    RemoveAbility(normalAttack);
    // The wait lasts until the removed normal attack's cast has finished and the unit is neither
    // locked nor stunned.
    while (!normalAttack.FinishedCast || Unit.Locked || Unit.Stunned) {
      yield return null;
    }
    Unit.Lock();
    yield return StartPausableCoroutine(GetComponentInChildren<ToMeleeVisual>().SwitchState());
    Unit.OnBuff(60f);
    AddAbility(attackBerserk);
    Unit.UnLock();
    // Berserk has no case in Advance, so the switch is one-way.
    state = AIState.Berserk;
  }
}
