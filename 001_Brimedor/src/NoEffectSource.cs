/*
 * A shared source with no unit and no side, reached through Default. It sits at the origin facing
 * right, with no damage bonus or critical chance.
 */
using TrollsModel;
using UnityEngine;

public class NoEffectSource : IEffectSource
{
    /// <summary>
    /// Private, so Default is the only instance.
    /// </summary>
    private NoEffectSource() { }

    public static readonly NoEffectSource Default = new NoEffectSource();

    public Unit Unit
    {
        get { return null; }
    }

    public Vector2 Position
    {
        get { return Vector2.zero; }
    }

    public Vector2 Grid
    {
        // Derived from the zero Position on each read.
        get { return Vector2Helper.ToGrid(Position); }
    }

    public UnitSide Side
    {
        get { return UnitSide.None; }
    }

    public UnitSide EnemySide
    {
        get { return UnitSide.None; }
    }

    public float DamageBonus
    {
        get { return 0f; }
    }

    public TrollsModel.Facing Facing
    {
        get { return Facing.Right; }
    }

    public float CriticalChance
    {
        get { return 0f; }
    }

    public override string ToString()
    {
        return "{Source: None}";
    }
}
