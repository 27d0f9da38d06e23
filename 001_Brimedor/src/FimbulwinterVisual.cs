/*
 * On cast, shows an optional marker at six times its scale behind the target lane for
 * ShowMarkerTime. It then spawns the effect at the target point, in front of everything. The
 * target point uses the ability's x and its grid row's y. The effect goes back to the pool only
 * when this component is destroyed.
 */
using Brimedor;
using UnityEngine;

public class FimbulwinterVisual : Visual
{
    public GameObject Effect;
    public GameObject Marker;
    public float ShowMarkerTime;

    private GameObject effect;

    public override void DoCast(Ability ability)
    {
        var gridCenter = ability.Args.Grid;
        var targetPos = new Vector2(ability.Args.Position.x, gridCenter.y);

        if (Marker != null)
        {
            var marker = (GameObject)PoolService.Instantiate(Marker);
            marker.transform.position = targetPos;
            marker.transform.localScale = Vector3.one * 6;
            marker.transform.SetZ(ZSorter.GetBackLayerZ(ability.Args.Grid.y));
            PoolService.Destroy(marker, ShowMarkerTime);
        }

        effect = (GameObject)PoolService.Instantiate(Effect);
        effect.transform.position = targetPos;
        effect.transform.SetZ(ZSorter.GetFrontZ());
    }

    private void OnDestroy()
    {
        PoolService.Destroy(effect);
    }
}
