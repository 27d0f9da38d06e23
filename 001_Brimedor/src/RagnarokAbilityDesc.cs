/*
 * Ability descriptor with TileDamage, TileCount and a FromColumn to ToColumn span, resolved to
 * RagnarokAbility logic.
 */
using UnityEngine;

[System.Serializable]
public class RagnarokAbilityDesc : AbilityDesc
{
  public int TileDamage;
  public int TileCount;
  public int FromColumn;
  public int ToColumn;

  public override System.Type Logic { get { return typeof(RagnarokAbility); } }
}
