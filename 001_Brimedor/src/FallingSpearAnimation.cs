/*
 * Places the spear at the ability's target position and sets its depth from the front layer of the
 * target grid row.
 */
using UnityEngine;

public class FallingSpearAnimation : PausableCoroutineBehaviour
{
    public FallingSpearAnimation() { }
    
    public void SetAbility(Ability ability)
    {
        TransformHelper.SetXY(Transform, ability.Args.Position);
        TransformHelper.SetZ(Transform, ZSorter.GetFrontLayerZ(ability.Args.Grid.y));
        
    }  
}
