/*
 * Descriptor for MoveAheadAbility with an obstacle distance that defaults to 1.
 */
using UnityEngine;
				
[System.Serializable]
public class MoveAheadAbilityDesc : AbilityDesc
{
    public float DistanceToObstacle = 1;
	public override System.Type Logic { get { return typeof (MoveAheadAbility); } }
}
