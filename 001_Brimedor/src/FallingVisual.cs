/*
 * Animates a projectile that drops onto the targeted cell over the ability's charge-up, with a
 * shadow that changes size and a marker on the ground below. DoCast runs Falling through
 * StartPausableCoroutine. When the fall ends, the projectile plays its Die clip and fades out, an
 * impact effect spawns, and the shadow and marker go back to the pool. OnDestroy returns all three
 * objects to the pool.
 */
using System.Collections;
using UnityEngine;

public class FallingVisual : Visual
{
    public GameObject Projectile;

    public GameObject   ImpactEffect;
    public GameObject Shadow;
    public GameObject Marker;

    public float ShadowSizeFrom;
    public float ShadowSizeTo;

    public AnimationClip Die;

    private GameObject projectile;
    private GameObject marker;
    private GameObject shadow;

    public override void DoCast(Ability ability)
	{
        StartPausableCoroutine(Falling(ability));
    }

    /// <summary>
    /// Displays the spell particle on the position of the spell targeting
    /// </summary>
    /// <param name="ability">Ability to perform</param>
    private IEnumerator Falling(Ability ability)
    {
        // Start height for free fall at 9.81 so it lands exactly after ChargeUp seconds, from h =
        // g t² / 2; a ChargeUp of 1 gives 4.905 above the end point.
        var h0         = 9.81f * ability.ChargeUp * ability.ChargeUp * 0.5f;
        var gridCenter = ability.Args.Grid;
        // Lands at the target's x but at the grid row's y, so the impact sits on the lane.
        var endPoint   = new Vector2(ability.Args.Position.x, gridCenter.y);

        projectile = (GameObject)PoolService.Instantiate(Projectile);
        projectile.transform.SetZ(ZSorter.GetFrontLayerZ(ability.Args.Grid.y));

        shadow = (GameObject)PoolService.Instantiate(Shadow);
        shadow.transform.position = endPoint;

        marker = (GameObject)PoolService.Instantiate(Marker);
        marker.transform.position = endPoint;
        marker.transform.localScale = new Vector3(1, 1, 1);
        marker.transform.SetZ(ZSorter.GetBackLayerZ(ability.Args.Grid.y));

        var time = 0f;
        while (time < ability.ChargeUp)
        {
            projectile.transform.SetXY(new Vector2(endPoint.x, endPoint.y + h0 - 9.81f * time * time * 0.5f));
            // The shadow scale moves linearly from ShadowSizeFrom to ShadowSizeTo as the fall goes
            // on; halfway through the charge-up it is their midpoint.
            shadow.transform.localScale = Vector3.one * Mathf.Lerp(ShadowSizeFrom, ShadowSizeTo, (time / ability.ChargeUp));

            time += Time.deltaTime;
            yield return null;
        }

        // Snaps to the end point, because the last loop frame can stop short of it.
        projectile.transform.SetXY(endPoint);
        projectile.GetComponentInChildren<Animation>().Play(Die.name);
        projectile.AddComponent<FadeInOut>().FadingLength = 0.5f;
        PoolService.Instantiate(ImpactEffect, projectile.transform.position, Quaternion.identity);
        PoolService.Destroy(shadow);
        PoolService.Destroy(marker);
    }

    private void OnDestroy()
    {
        PoolService.Destroy(projectile);
        PoolService.Destroy(marker);
        PoolService.Destroy(shadow);
    }
}
