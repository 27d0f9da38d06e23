/*
 * An effect source backed by a unit. Side, position, grid, facing and damage bonus are read from
 * the unit on every access, and critical chance comes from the unit's rule. EnemySide pairs Trolls
 * with Vikings.
 */
using System;
using TrollsModel;
using UnityEngine;

public class UnitEffectSource : IEffectSource
{
    public UnitEffectSource(Unit unit)
    {
        // Rejecting null here lets every property dereference Unit without a check.
        if (unit == null)
            throw new ArgumentNullException("unit");

        Unit = unit;
    }

    public Unit Unit { get; private set; }

    public UnitSide Side
    {
        get { return Unit.Side; }
    }

    public UnitSide EnemySide
    {
        get
        {
            switch (Side)
            {
                case UnitSide.Trolls:
                    return UnitSide.Vikings;
                case UnitSide.Vikings:
                    return UnitSide.Trolls;
                default:
                    return UnitSide.None;
            }
        }
    }

    public Vector2 Position
    {
        get { return Unit.Position; }
    }

    public Vector2 Grid
    {
        get { return Unit.Grid; }
    }

    public float DamageBonus
    {
        get { return Unit.DamageBonus; }
    }

    public Facing Facing
    {
        get { return Unit.Facing; }
    }

    public float CriticalChance
    {
        get { return Unit.Rule.CriticalChance; }
    }

    public override string ToString()
    {
        return "{Source: Unit=" + Unit + "}";
    }
}
