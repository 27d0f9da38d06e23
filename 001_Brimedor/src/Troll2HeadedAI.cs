/*
 * Slows a two-headed troll while its attack is on cooldown. When the attack stops being ready,
 * SlowDownFactor is subtracted from the speed factor, and it is added back once the attack is
 * ready again.
 */
using UnityEngine;

public class Troll2HeadedAI : TrollAI {
  private const string AttackTag = "Attack";
  public float SlowDownFactor;
  Ability attack;
  enum AIState { Normal, Tired }
  AIState state = AIState.Normal;

  protected override void Start() {
    attack = GetAbility(AttackTag);
    base.Start();
  }

  public override void PausableUpdate() {
    // The two states make each subtraction pair with exactly one addition, so the speed factor
    // returns to its earlier value.
    switch (state) {
      case AIState.Normal:
        if (!attack.IsReady) {
          Unit.SpeedFactor -= SlowDownFactor;
          state = AIState.Tired;
        }
        break;
      case AIState.Tired:
        if (attack.IsReady) {
          Unit.SpeedFactor += SlowDownFactor;
          state = AIState.Normal;
        }
        break;
    }
    base.PausableUpdate();
  }
}
