/*
 * An effect source for a projectile. Position and grid are read live from the projectile, while
 * side, damage bonus, critical chance and facing are fixed when the source is built. Unit is
 * always null.
 */
using TrollsModel;
using UnityEngine;

public class ProjectileEffectSource : IEffectSource
{
    public ProjectileEffectSource(Projectile projectile,UnitSide side,float damageBonus,float criticalChance,Facing facing)
    {
        this.Projectile = projectile;
        this.Side = side;
        this.DamageBonus = damageBonus;
        this.CriticalChance = criticalChance;
        this.Facing = facing;
    }

    public Projectile Projectile { get; private set; }

    public Unit Unit
    {
        get { return null; }
    }

    public Vector2 Position
    {
        get { return Projectile.Position; }
    }

    public Vector2 Grid
    {
        get { return Projectile.Grid; }
    }

    public UnitSide Side { get; private set; }

    public Facing Facing { get; private set; }

    public float CriticalChance { get; private set; }

    public float DamageBonus { get; private set; }

    public UnitSide EnemySide
    {
        get
        {
            // Trolls and Vikings oppose each other; any other side, such as None, gives None.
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

    public override string ToString()
    {
        return "{Source: Projectile, Grid=" + Grid + " Position=" + Position + "}";
    }
}
