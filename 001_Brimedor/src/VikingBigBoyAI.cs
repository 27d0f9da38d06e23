/*
 * Drives a larger viking that takes one of two paths, chosen by Ram, after an appearance ability.
 * Without Ram it runs a first lane swap and then loops far raids with pauses of two lane swaps.
 * With Ram it enables knockback and a ram close raid. Each tick it then steers toward the nearest
 * lane that holds another viking. SwitchState moves the unit from the ram setup into the raid
 * loop.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TrollsModel.Rules;

public class VikingBigBoyAI : VikingAI {
  private const string AppearanceTag = "Appearance";
  private const string FirstSwapLaneTag = "FirstSwapLane";
  private const string RaidCloseTag = "RaidClose";
  private const string RamRaidCloseTag = "RamRaidClose";
  private const string RaidFarTag = "RaidFar";
  private const string SwapLaneTag = "SwapLane";
  private const string KnockbackTag = "Knockback";
  private const string MoveToPointTag = "MoveToPoint";

  private const int SwapCountNormal = 2;
  private const int SwapCountHard = 1;

  enum AIState { Init, Appearance, FirstRaid, RaidFar, RaidPause, Transition, RamPause }
  AIState state;
  float stateChangedTime;

  public bool Ram;
  Ability appearance;
  Ability firstSwapLane;
  Ability raidClose;
  Ability ramRaidClose;
  Ability raidFar;
  Ability swapLane;
  Ability knockback;
  Ability moveToPoint;

  int swapCounter = 0;

  int targetLane = -1;

  AIState State {
    get { return state; }
    set {
      state = value;
      stateChangedTime = PausableSingleton<Stage>.Instance.Time;
    }
  }

  protected override void Start() {
    appearance = GetAbility(AppearanceTag);
    raidClose = GetAbility(RaidCloseTag);
    raidFar = GetAbility(RaidFarTag);
    swapLane = GetAbility(SwapLaneTag);
    firstSwapLane = GetAbility(FirstSwapLaneTag);
    moveToPoint = GetAbility(MoveToPointTag);
    // The ram abilities are fetched only when Ram is set. Otherwise these fields stay null, and
    // the non-ram branches of Advance do not touch them.
    if (Ram) {
      ramRaidClose = GetAbility(RamRaidCloseTag);
      knockback = GetAbility(KnockbackTag);
    }

    RemoveNonSlaveAbilities();
    base.Start();
  }

  protected override void Advance() {
    switch (state) {
      case AIState.Init:
        AddAbility(appearance);
        State = AIState.Appearance;
        break;
      case AIState.Appearance:
        // Ram decides which path follows the appearance.
        if (appearance.Used) {
          RemoveAbility(appearance);
          if (Ram) {
            AddAbility(knockback);
            AddAbility(ramRaidClose);
            State = AIState.RamPause;
          } else {
            AddAbility(firstSwapLane);
            State = AIState.FirstRaid;
          }
        }
        break;
      case AIState.FirstRaid:
        if (firstSwapLane.Used) {
          RemoveAbility(firstSwapLane);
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
          State = AIState.RaidPause;
        }
        break;
      case AIState.RaidPause:
        // Clear resets Used so that each swap counts once. After SwapCountNormal, which is 2,
        // swaps, raidFar is re-enabled.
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
        break;
      // Transition does nothing, so Advance does not interfere while SwitchState runs.
      case AIState.Transition:
        break;
      case AIState.RamPause:
        // The move is recast only when the nearest friendly lane differs from both the unit's row
        // and the last target. For example, a unit at y 2 with its nearest friend at y 4 casts a
        // move to (x, 4). The next tick sees target 4 again and does not recast.
        int target = FindClosestLaneWithFriends();
        if (target != Unit.Grid.y) {
          if (target != targetLane) {
            targetLane = target;
            moveToPoint.Interrupt();
            moveToPoint.Cast(new AbilityArgs {
              Grid = new Vector2(Unit.Grid.x, targetLane)
            });
          }
        }
        break;
    }
    base.Advance();
  }

  /// <summary>
  /// Returns the lane of the other viking that is vertically closest. Because the comparison is
  /// strict, ties keep the one found first. For example, a unit at y 3 with friends at 1 and 5
  /// picks whichever friend is listed first. With no other viking, it returns the unit's own
  /// floored row.
  /// </summary>
  int FindClosestLaneWithFriends() {
    List<Viking> friends = PausableSingleton<Stage>.Instance.Registry.FindVikings().ToList();
    if (friends.Count > 0) {
      // Starts at int.MaxValue so the first other viking always wins. This unit is skipped.
      int bestLane = int.MaxValue;
      for (int i = 0; i < friends.Count; ++i) {
        Viking friend = friends[i];
        if (object.ReferenceEquals(friend, Unit)) {
          continue;
        }
        if (Mathf.Abs(friend.Grid.y - Unit.Grid.y) < Mathf.Abs(bestLane - Unit.Grid.y)) {
          // The friend's row is floored to an int lane.
          bestLane = Mathf.FloorToInt(friend.Grid.y);
        }
      }
      if (bestLane == int.MaxValue) {
        return Mathf.FloorToInt(Unit.Grid.y);
      }
      return bestLane;
    } else {
      return Mathf.FloorToInt(Unit.Grid.y);
    }
  }

  public bool IsUnitMatch(Unit unit) {
    return unit.Class == UnitClass.ViBaMelee;
  }

  /// <summary>
  /// Locks the unit only after it is free, drops its item and plays the visual switch. After a
  /// short wait, it swaps knockback for the two raid abilities and unlocks the unit before entering
  /// RaidFar.
  /// </summary>
  IEnumerator SwitchState() {
    state = AIState.Transition;
    InterruptAbility();
    RemoveAbility(ramRaidClose);
    while (Unit.Locked || Unit.Stunned) {
      yield return null;
    }
    Unit.Lock();
    Unit.DropItem();
    yield return StartPausableCoroutine(GetComponentInChildren<ToMeleeVisual>().SwitchState());
    yield return WaitForSeconds(0.1f);
    RemoveAbility(knockback);
    AddAbility(raidClose);
    AddAbility(raidFar);
    Unit.UnLock();
    state = AIState.RaidFar;
  }
}
