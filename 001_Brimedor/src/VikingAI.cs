/*
 * Base viking AI. After the base tick, it destroys the viking once it is more than one unit left
 * of the game field. It also tracks whether the viking is within the warning distance of that
 * line.
 */
using UnityEngine;
using TrollsModel.Rules;

public class VikingAI : AI {
  private const string OnWarningPulse = "OnWarningPulse";

  public bool PulseDisabled = false;

  bool pulsing;

  protected Viking Unit {
    get { return (Viking)base.Unit; }
  }

  protected override void Advance() {
    base.Advance();

    var leftOfGridX = PausableSingleton<Stage>.Instance.GameField.xMin - 1;
    bool leftOfGrid = Transform.position.x < leftOfGridX;
    if (leftOfGrid) {
      PoolService.Destroy(this);
      // In god mode the stage is also told to destroy the unit.
      if (Singleton<DebugSettings>.Instance.GodMode) {
        PausableSingleton<Stage>.Instance.DestroyUnit(Unit, true);
      }
    }

    UpdatePulse(leftOfGridX);
  }

  private void UpdatePulse(float leftOfGridX) {
    if (PulseDisabled) {
      return;
    }
    // For example, with xMin 0 and a warning distance of 2, leftOfGridX is -1, and pulsing turns
    // on when x is below 1.
    bool shouldPulse = Transform.position.x < leftOfGridX + Rules.Settings.Battle.VikingWarningDistance;
    if (!pulsing && shouldPulse) {
      pulsing = true;
    } else if (pulsing && !shouldPulse) {
      pulsing = false;
    }
  }
}
