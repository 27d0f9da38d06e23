/*
 * Entity descriptor with an epicentre offset and tiered damage values; its PrefabDir is
 * Projectiles.
 */
using UnityEngine;
				
public class BombDesc : EntityDesc
{
    public int EpicenterOffset;
    public int EpicentreDamage;
    public int NearDamage;
    public int FarDamage;

    public override string PrefabDir { get { return "Projectiles";}}
}
