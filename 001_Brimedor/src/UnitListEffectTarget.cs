/*
 * A target of one or more units with its own position. Construction rejects a null or empty list,
 * so Unit returns the first element and HasTarget is always true. Grid is derived from Position,
 * not from the units.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UnitListEffectTarget : IEffectTarget
{
    public UnitListEffectTarget(IList<Unit> units, Vector2 position)
    {
        if (units == null)
            throw new ArgumentNullException("units");
        if (units.Count == 0)
            throw new ArgumentException("units.Count == 0");

        Units = units;
        Position = position;
    }

    public int UnitCount
    {
        get { return Units.Count; }
    }

    public Unit Unit
    {
        get { return Units[0]; }
    }

    public IList<Unit> Units { get; private set; }
    public Vector2 Position { get; private set; }

    public Vector2 Grid
    {
        get { return Vector2Helper.ToGrid(Position); }
    }

    public bool HasTarget
    {
        get { return true; }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{Target: Units=[");

        foreach (Unit unit in Units)
        {
            sb.Append(unit.Name).Append(", ");
        }

        // Drops the trailing ", " after the last name; this needs at least one name to have been
        // appended.
        sb.Length -= 2;
        sb.Append("] Position=" + Position + "}");

        return sb.ToString();
    }
}
