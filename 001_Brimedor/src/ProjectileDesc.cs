/*
 * Entity descriptor with an obstacle pass-through flag; its PrefabDir is Projectiles.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileDesc : EntityDesc
{
    public bool PassThroughObstacle;

    public override string PrefabDir { get { return "Projectiles"; } }
}
