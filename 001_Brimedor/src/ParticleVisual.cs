/*
 * On action, spawns an impact effect at the target grid cell in front of that row's layer, then
 * returns it to the pool after impactDuration seconds.
 */
using System.Collections;
using UnityEngine;

public class ParticleVisual : Visual
{
    public GameObject impactEffect;
    public float impactDuration;

    public override void DoAction(Ability ability)
    {
        base.DoAction(ability);
        if (impactEffect != null)
            StartPausableCoroutine(PlayEffect(ability));
    }

    private IEnumerator PlayEffect(Ability ability)
    {
        var impact = PoolService.Instantiate(impactEffect) as GameObject;
        TransformHelper.SetXY(impact.transform, ability.Args.Grid);
        // Depth comes from the grid row, so impacts on lower rows draw in front of those above.
        TransformHelper.SetZ(impact.transform, ZSorter.GetFrontLayerZ(ability.Args.Grid.y));
        var time = 0f;
        while (time < impactDuration)
        {
            time += Time.deltaTime;
            yield return null;
        }
        PoolService.Destroy(impact);
    }
}
