/*
 * Entity descriptor with impact damage, delay and radius; its PrefabDir is Projectiles.
 */
using UnityEngine;
				
[System.Serializable]
public class MeteorDesc : EntityDesc
{
    public int ImpactDamage;
    public float ImpactDelay;
    public float Radius;

    public override string PrefabDir { get { return "Projectiles";}}
}
