/*
 * Runs a ram viking. It casts knockback whenever that is ready and valid, and switches to melee
 * once the melee attack becomes valid. The switch waits for the unit to be free, then locks it,
 * removes the ram attack and knockback, plays the visual switch and enables the melee attack.
 */
using UnityEngine;
using System.Collections;
using TrollsModel.Rules;

public class VikingRamBokkAI : VikingAI {
  public string RamAttackTag;
  public string MeleeAttackTag;
  public string KnockbackTag;

  Ability ramAttack;
  Ability meleeAttack;
  Ability knockback;

  enum AIState { Normal, Transition, Melee }
  AIState state = AIState.Normal; // default

  protected override void Start() {
    base.Start();
    ramAttack = GetAbility(RamAttackTag);
    meleeAttack = GetAbility(MeleeAttackTag);
    knockback = GetAbility(KnockbackTag);
    // Melee starts disabled. Its IsValid result is still read each tick to decide the switch.
    RemoveAbility(meleeAttack);
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Normal:
        // Knockback is cast by hand only in Normal. After the switch it has been removed.
        if (knockback.IsReady && knockback.IsValid()) {
          knockback.Cast();
        }
        if (meleeAttack.IsValid()) {
          // Leaving Normal before the coroutine starts stops the next tick from launching another
          // switch.
          state = AIState.Transition;
          StartPausableCoroutine(SwitchState());
        }
        break;
    }
    base.Advance();
  }

  IEnumerator SwitchState() {
    state = AIState.Transition;

    while (Unit.Locked || Unit.Stunned) {
      yield return null;
    }
    Unit.Lock();
    RemoveAbility(ramAttack);
    RemoveAbility(knockback);
    yield return StartPausableCoroutine(GetComponentInChildren<ToMeleeVisual>().SwitchState());
    AddAbility(meleeAttack);
    Unit.UnLock();
    state = AIState.Melee;
  }
}
