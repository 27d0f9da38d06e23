/*
 * Drives a scripted boss viking through fixed phases: a show-off, an align, a first lane swap,
 * then a loop of far raids and lane-swap pauses. Falling below 75% health triggers a one-time
 * enrage, and falling to 25% starts a one-time heal step. Start caches every tagged ability before
 * RemoveNonSlaveAbilities runs. Each phase then adds only the abilities it needs and removes them
 * again. Advance polls the Used flag of the current phase's ability on every tick before handing
 * over to the base AI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrollsModel.Rules;

public class GimpAI : AI {
  private const string RaidCloseTag = "RaidClose";
  private const string RaidFarTag = "RaidFar";
  private const string SwapLaneTag = "SwapLane";
  private const string ShowOffTag = "ShowOff";
  private const string FirstSwapLaneTag = "FirstSwapLane";
  private const string AlignTag = "Align";
  private const string EnrageTag = "Enrage";

  private const int SwapCountNormal = 2;
  private const int SwapCountHard = 1;
  private const float HealHealthPercent = 0.25f;
  private const float EnrageHealthPercent = 0.75f;
  private const int HealAmount = -1;

  private enum AIState { Init, ShowOff, Align, FirstRaid, RaidFar, Enrage, Pause }
  public AbilityDesc LokiAbility;
  public DialogueDesc lokiDialogue;
  public DialogueDesc emmaDialogue;
  AIState state;
  float stateChangedTime;

  bool healing = false;
  bool enraged = false;

  int healthEventIndex = 0;
  int lightningCount = 0;
  int swapCounter;

  Ability raidClose;
  Ability raidFar;
  Ability swapLane;
  Ability showOff;
  Ability firstSwapLane;
  Ability align;
  Ability enrage;

  /// <summary>
  /// Assigning through this property also stamps the stage time of the change, which a direct write
  /// to state skips.
  /// </summary>
  AIState State {
    get { return state; }
    set {
      state = value;
      stateChangedTime = PausableSingleton<Stage>.Instance.Time;
    }
  }

  protected Viking VikingUnit {
    get { return (Viking)Unit; }
  }

  protected override void Start() {
    // References are fetched before RemoveNonSlaveAbilities and base.Start run, so the later
    // AddAbility calls have abilities to re-enable.
    raidClose = GetAbility(RaidCloseTag);
    raidFar = GetAbility(RaidFarTag);
    swapLane = GetAbility(SwapLaneTag);
    showOff = GetAbility(ShowOffTag);
    firstSwapLane = GetAbility(FirstSwapLaneTag);
    align = GetAbility(AlignTag);
    enrage = GetAbility(EnrageTag);

    RemoveNonSlaveAbilities();
    base.Start();
  }

  protected override void Advance() {
    // The test uses <=, so exactly 25% health triggers it. The healing flag is never reset, so
    // this branch runs once. Its return skips base.Advance for that tick.
    if (Unit.HealthPercent <= HealHealthPercent && !healing) {
      StartPausableCoroutine(Heal());
      VikingUnit.MinimumHitPoints = 0;
      healing = true;
      return;
    } else {
      switch (state) {
        case AIState.Init:
          AddAbility(showOff);
          State = AIState.ShowOff;
          break;
        case AIState.ShowOff:
          if (showOff.Used) {
            RemoveAbility(showOff);
            AddAbility(align);
            State = AIState.Align;
          }
          break;
        case AIState.Align:
          if (align.Used) {
            RemoveAbility(align);
            AddAbility(firstSwapLane);
            State = AIState.FirstRaid;
          }
          break;
        case AIState.FirstRaid:
          if (firstSwapLane.Used) {
            RemoveAbility(firstSwapLane);
            // raidClose stays enabled through the whole raid and pause loop until the enrage phase
            // removes it.
            AddAbility(raidClose);
            AddAbility(raidFar);
            State = AIState.RaidFar;
          }
          break;
        case AIState.RaidFar:
          if (raidFar.Used) {
            RemoveAbility(raidFar);
            AddAbility(swapLane);
            swapCounter = 0;
            State = AIState.Pause;
          }
          break;
        case AIState.Pause:
          // The enrage check takes priority over swap counting, and the enraged flag limits it to
          // one time. For example, health at 0.7 while in Pause enters Enrage the first time only.
          if (!enraged && Unit.HealthPercent < EnrageHealthPercent) {
            enraged = true;
            RemoveAbility(swapLane);
            RemoveAbility(raidClose);
            AddAbility(enrage);
            State = AIState.Enrage;
          } else {
            // Clear resets Used so that each swap is counted once. With SwapCountNormal at 2, the
            // second swap removes swapLane and re-adds raidFar.
            if (swapLane.Used) {
              swapCounter += 1;
              swapLane.Clear();
            }
            int swapCount = SwapCountNormal;
            if (swapCounter >= swapCount) {
              RemoveAbility(swapLane);
              AddAbility(raidFar);
              State = AIState.RaidFar;
            }
          }
          break;
        case AIState.Enrage:
          if (enrage.Used) {
            RemoveAbility(enrage);
            AddAbility(swapLane);
            AddAbility(raidClose);
            // Clearing here keeps a Used flag left over from before the enrage from being counted
            // as a swap straight away.
            swapLane.Clear();
            State = AIState.Pause;
          }
          break;
      }
    }
    base.Advance();
  }

  IEnumerator Heal() {
    yield return null;
  }
}
