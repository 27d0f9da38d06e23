/*
 * Keeps lane swapping disabled while the attack has a valid use, and re-enables it once the attack
 * has none. The Disabled checks make sure each add or remove happens only on a change.
 */
using UnityEngine;

public class VikingSupporterAI : VikingAI {

  public string AttackTag;

  public string SwapLaneTag;

  Ability attack;
  Ability swapLane;

  protected override void Start() {
    base.Start();
    attack = GetAbility(AttackTag);
    swapLane = GetAbility(SwapLaneTag);
  }

  protected override void Advance() {
    if (attack.IsValid()) {
      if (!swapLane.Disabled) {
        RemoveAbility(swapLane);
      }
    } else if (swapLane.Disabled) {
      AddAbility(swapLane);
    }
    base.Advance();
  }
}
