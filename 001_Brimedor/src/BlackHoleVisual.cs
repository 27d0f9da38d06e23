/*
 * When the action fires, spawns a pooled prefab at the ability's target, set behind the units of
 * the target's lane. It is returned to the pool at once on interrupt or destroy, and with a delay
 * of 2 on finish.
 */
using Brimedor;
using UnityEngine;

public class BlackHoleVisual : Visual
{
    public GameObject Prefab;

    private GameObject instance;

    public override void DoAction(Ability ability)
    {
        instance = (GameObject)PoolService.Instantiate(Prefab);
        instance.transform.SetXY(ability.Args.Target.Position);
        instance.transform.SetZ(ZSorter.GetBackLayerZ(ability.Args.Target.Grid.y));
    }

    public override void DoInterrupt(Ability ability)
    {
        PoolService.Destroy(instance);
    }

    public override void DoFinish(Ability ability)
    {
        PoolService.Destroy(instance, 2);
    }

    private void OnDestroy()
    {
        PoolService.Destroy(instance);
    }
}
