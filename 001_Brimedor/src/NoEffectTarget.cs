/*
 * A shared empty target: HasTarget is false, counts and vectors are zero, and Units is null rather
 * than an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoEffectTarget : IEffectTarget
{
    private NoEffectTarget() { }

    public static readonly IEffectTarget Default = new NoEffectTarget();

    public Unit Unit
    {
        get { return null; }
    }

    public IList<Unit> Units
    {
        get { return null; }
    }

    public Vector2 Position
    {
        get { return Vector2.zero; }
    }

    public bool HasTarget
    {
        get { return false; }
    }

    public int UnitCount
    {
        get { return 0; }
    }

    public Vector2 Grid
    {
        get { return Vector2.zero; }
    }

    public override string ToString()
    {
        return "{Target: None}";
    }
}
