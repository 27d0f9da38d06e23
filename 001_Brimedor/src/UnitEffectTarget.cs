/*
 * A single-unit target that keeps its unit but reports HasTarget as false once the unit is dead.
 * After that, Grid gives zero and ToString prints null. Units builds a new one-element list on
 * each read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitEffectTarget : IEffectTarget
{
    public UnitEffectTarget(Unit unit)
    {
        if (unit == null)
            throw new ArgumentNullException("unit");

        Unit = unit;
    }

    public Unit Unit { get; private set; }

    public IList<Unit> Units
    {
        get { return new List<Unit>{Unit}; }
    }

    public int UnitCount
    {
        get { return 1; }
    }

    public Vector2 Grid
    {
        get { return HasTarget ? Unit.Grid : Vector2.zero; }
    }

    public Vector2 Position
    {
        // Read from the unit even after death, unlike Grid.
        get { return Unit.Position; }
    }

    public bool HasTarget
    {
        get { return Unit != null && !Unit.Dead; }
    }

    public override string ToString()
    {
        return "{Target: Unit=" + (HasTarget ? Unit.Name : "null") + "}";
    }
}
