/*
 * On cast, places an optional marker at six times its scale behind the target lane, returned to
 * the pool after ShowMarkerTime. It also places the effect in front of everything at the target
 * point, which uses the ability's x and its grid row's y. When no effect prefab is set, a warning
 * is logged instead. Both spawned objects are returned to the pool when this component is
 * destroyed.
 */
using Brimedor;
using UnityEngine;

public class FireVisual : Visual
{
    public GameObject Effect;
    public GameObject Marker;
    public float ShowMarkerTime;

    private GameObject effect;
    private GameObject marker;

    public override void DoCast(Ability ability)
    {
        var gridCenter = ability.Args.Grid;
        var targetPos = new Vector2(ability.Args.Position.x, gridCenter.y);

        if (Marker != null)
        {
            marker = (GameObject)PoolService.Instantiate(Marker);
            marker.transform.position = targetPos;
            marker.transform.localScale = Vector3.one*6;
            marker.transform.SetZ(ZSorter.GetBackLayerZ(ability.Args.Grid.y));
            PoolService.Destroy(marker, ShowMarkerTime);
        }

        if (Effect != null)
        {
            effect = (GameObject)PoolService.Instantiate(Effect);
            effect.transform.position = targetPos;
            effect.transform.SetZ(ZSorter.GetFrontZ());
        }
        else
        {
            Log.WarnNullRef("Visual", "Effect", this);
        }
    }

    private void OnDestroy()
    {
        PoolService.Destroy(effect);
        PoolService.Destroy(marker);
    }
}
