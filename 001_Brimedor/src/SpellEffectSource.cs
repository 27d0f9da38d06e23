/*
 * A source for spells with no unit, always on the Trolls side against the Vikings, facing right,
 * with no damage bonus or critical chance. Default comes from the private constructor and leaves
 * Position and Grid at zero.
 */
using TrollsModel;
using UnityEngine;

public class SpellEffectSource : IEffectSource
{
    private SpellEffectSource() { }

    public SpellEffectSource(Vector2 position)
    {
        Position = position;
    }

    public static readonly SpellEffectSource Default = new SpellEffectSource();

    public Unit Unit
    {
        get { return null; }
    }

    public Vector2 Position { get; private set; }

    public Vector2 Grid { get; private set; }

    public UnitSide Side
    {
        get { return UnitSide.Trolls; }
    }

    public UnitSide EnemySide
    {
        get { return UnitSide.Vikings; }
    }

    public float DamageBonus
    {
        get { return 0f; }
    }

    public Facing Facing
    {
        get { return Facing.Right; }
    }

    public float CriticalChance
    {
        get { return 0f; }
    }

    /// <summary>
    /// Updates Grid together with Position so that the two stay matched.
    /// </summary>
    public void MoveTo(Vector2 position)
    {
        Position = position;
        Grid = Vector2Helper.ToGrid(position);
    }

    public override string ToString()
    {
        return "{Source: Spell, Grid=" + Grid + " Position=" + Position + "}";
    }
}
