/*
 * Plays the appearance and then the configured action, each once, and then idles. Each step
 * enables one ability and waits for its Used flag before removing it.
 */
using UnityEngine;

public class VikingVictimAI : VikingAI {
  private const string AppearanceTag = "Appearance";

  public string ActionTag;

  enum AIState { Init, Appearance, Action, Idle }
  /// <summary>
  /// The default value is Init, the first enum member, so the first Advance enables the appearance.
  /// </summary>
  AIState state;

  Ability appearance;
  Ability action;

  protected override void Start() {
    appearance = GetAbility(AppearanceTag);
    action = GetAbility(ActionTag);
    // References are fetched before RemoveNonSlaveAbilities, so the later AddAbility calls can
    // re-enable them.
    RemoveNonSlaveAbilities();
    base.Start();
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Init:
        AddAbility(appearance);
        state = AIState.Appearance;
        break;
      case AIState.Appearance:
        if (appearance.Used) {
          RemoveAbility(appearance);
          AddAbility(action);
          state = AIState.Action;
        }
        break;
      case AIState.Action:
        if (action.Used) {
          RemoveAbility(action);
          state = AIState.Idle;
        }
        break;
      case AIState.Idle:
        break;
    }
    base.Advance();
  }
}
