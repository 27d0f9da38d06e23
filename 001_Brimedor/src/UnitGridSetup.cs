/*
 * Holds what is needed to place one unit: its rule, level, grid cell, horizontal offset and health
 * fraction, where 1 means full health. Lane and Level stay settable after construction; the
 * constructor does not set Lane, so it starts at 0.
 */
using UnityEngine;

public class UnitGridSetup
{
    public UnitGridSetup(TrollsModel.Rules.UnitRule unitRule, int level, float x, float y, float xOffset, float healthPercent = 1)
    {
        UnitRule = unitRule;
        Level = level;
        Grid = new Vector2(x, y);
        XOffset = xOffset;
        HealthPercent = healthPercent;
    }

    public int Lane { get; set; }

    public Vector2 Grid { get; private set; }

    public float XOffset { get; private set; }

    public int Level { get; set; }

    public TrollsModel.Rules.UnitRule UnitRule { get; private set; }

    public float HealthPercent { get; private set; }
}
