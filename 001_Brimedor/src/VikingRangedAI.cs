/*
 * Switches a ranged viking to melee once the melee attack becomes valid. When the unit is free,
 * the coroutine locks it, removes the ranged attack, plays the visual switch and enables the melee
 * attack. Melee has no case in Advance, so the switch happens only once.
 */
using UnityEngine;
using System.Collections;

public class VikingRangedAI : VikingAI {
  public string RangedAttackTag;
  public string MeleeAttackTag;

  AttackAbility rangedAttack;
  Ability meleeAttack;
  
  enum AIState { Ranged, Transition, Melee }
  AIState state = AIState.Ranged; // default

  protected override void Start() {
    base.Start();
    // This direct cast throws if the tagged ability is not an AttackAbility.
    rangedAttack = (AttackAbility)GetAbility(RangedAttackTag);
    meleeAttack = GetAbility(MeleeAttackTag);
    RemoveAbility(meleeAttack);
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Ranged:
        if (meleeAttack.IsValid()) {
          StartPausableCoroutine(SwitchState());
        }
        break;
    }
    base.Advance();
  }

  IEnumerator SwitchState() {
    // Transition keeps Advance from starting a second switch while this one waits or plays.
    state = AIState.Transition;

    while (Unit.Locked || Unit.Stunned) {
      yield return null;
    }
    Unit.Lock();
    RemoveAbility(rangedAttack);
    yield return StartPausableCoroutine(GetComponentInChildren<ToMeleeVisual>().SwitchState());
    AddAbility(meleeAttack);
    Unit.UnLock();
    state = AIState.Melee;
  }
}
