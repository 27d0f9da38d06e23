/*
 * Lane swap settings: a mode of Relative, Range or Enemy, a Y range, and an X offset that defaults
 * to 1.
 */
using UnityEngine;

[System.Serializable]
public class SwapLaneAbilityDesc : AbilityDesc
{
    public enum SwapMode
    {
      Relative,
      Range,
      Enemy
    }

    public SwapMode Mode;
    public int RangeMinY;
    public int RangeMaxY;
    public float XOffset = 1;

    public override System.Type Logic { get { return typeof (SwapLaneAbility); } }
}
