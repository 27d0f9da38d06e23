/*
 * An effect source for any entity with an explicitly given side. Position, grid and facing are
 * read live from the entity. Damage bonus and critical chance are fixed at zero, and Unit is
 * non-null only when the entity is a Unit.
 */
using TrollsModel;
using UnityEngine;

public class EntityEffectSource : IEffectSource
{
    public EntityEffectSource(Entity entity,UnitSide side)
    {
        this.Entity = entity;
        this.Side = side;
    }

    public Entity Entity { get; private set; }

    public UnitSide Side { get; private set; }

    public Unit Unit
    {
        get { return Entity as Unit; }
    }

    public UnitSide EnemySide
    {
        get
        {
            // Trolls and Vikings oppose each other; any other side has no enemy.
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
        get { return Entity.Position; }
    }

    public Vector2 Grid
    {
        get { return Entity.Grid; }
    }

    public float DamageBonus
    {
        get { return 0; }
    }

    public Facing Facing
    {
        get { return Entity.Facing; }
    }

    public float CriticalChance
    {
        get { return 0; }
    }

    public override string ToString()
    {
        return "{Source: Entity=" + Entity + "}";
    }
}
