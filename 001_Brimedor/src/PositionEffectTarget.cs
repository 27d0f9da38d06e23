/*
 * A target that is a point on the field. It always reports a target but carries no units and a
 * null Units list. Grid is recomputed from Position on each read, so it follows MoveTo.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionEffectTarget : IEffectTarget
{
    public PositionEffectTarget(Vector2 position)
    {
        Position = position;
    }

    public Unit Unit
    {
        get { return null; }
    }

    public IList<Unit> Units
    {
        get { return null; }
    }

    public Vector2 Position { get; private set; }

    public bool HasTarget
    {
        get { return true; }
    }

    public int UnitCount
    {
        get { return 0; }
    }

    public Vector2 Grid
    {
        get { return Vector2Helper.ToGrid(Position); }
    }

    public void MoveTo(Vector2 position)
    {
        Position = position;
    }

    public override string ToString()
    {
        return "{Target: Position=" + Position + "}";
    }
}
