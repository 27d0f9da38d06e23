/*
 * Item prefab descriptor with material, durability and cost values. Cost truncates ProgressiveCost
 * to an int, so 149.9 gives 149. PrefabDir is Items.
 */
using UnityEngine;
				
[System.Serializable]
public class ItemDesc : PrefabDesc
{
    public ItemMaterial Material;
    public int HitPoints;
    public int Armor;
    public int ReactiveDamage;
    public float ProgressiveCost = 100;
    public bool AutoDrop = true;
    
    public int Cost {  get { return (int) ProgressiveCost; } }

    public override string PrefabDir { get { return "Items"; } }
}
