/*
 * Entity descriptor with strike count, interval, damage and width; its PrefabDir is Projectiles.
 */
using UnityEngine;
				
[System.Serializable]
public class LightningDesc : EntityDesc
{
	public int StrikeCount;
	public float StrikeInterval;
	public int StrikeDamage;
	public float Width;

	public override string PrefabDir { get { return "Projectiles";}}
}
