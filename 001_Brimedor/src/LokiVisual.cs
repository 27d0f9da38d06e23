/*
 * Shows a separate Loki figure that throws projectiles. Start spawns the figure at a fixed spot
 * and takes its animation. Cast plays the throw clip timed so ThrowFrame falls at the end of
 * charge-up plus duration. Each action starts a coroutine that builds a projectile, follows the
 * ability's position and arc progress each frame, and removes it when the action ends. Projectiles
 * still in flight are tracked in a list so OnDestroy can clear them with the figure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LokiVisual : Visual
{
    public GameObject LokiPrefab;
    public GameObject LokiProjectile;
    public AnimationClip ThrowClip;
    public int ThrowFrame;
    public float MaxHeight;

    private PausableAnimation animation;
    private GameObject loki;
    private List<GameObject> projectiles;

    private void Start()
    {
        projectiles = new List<GameObject>();
        loki = (GameObject)PoolService.Instantiate(LokiPrefab);
        // The figure's position is fixed and does not depend on the ability.
        var pos = new Vector2(1, -1);

        TransformHelper.SetXY(loki.transform, pos);
        TransformHelper.SetZ(loki.transform, ZSorter.GetZ(pos.y, 5, (int)pos.x));
        animation = loki.GetComponentInChildren<PausableAnimation>();
    }

    public override void DoCast(Ability ability)
    {
        var action = animation.Play(ThrowClip);
        // Same timing as other visuals: ThrowFrame at 1/30 s per frame, stretched over ChargeUp
        // plus Duration.
        action.Speed = ThrowFrame / 30f / (ability.ChargeUp + ability.Duration);
    }

    public override void DoAction(Ability ability)
    {
        StartPausableCoroutine(Action(ability));
    }

    private IEnumerator Action(Ability ability)
    {
        // An empty parent tracks ground position while the model child carries only the vertical
        // lift, so the arc and the travel stay independent.
        var projectile = new GameObject(LokiProjectile.name);
        TransformHelper.SetXY(projectile.transform, ability.Args.Position);
        TransformHelper.SetZ(projectile.transform, ZSorter.GetFrontZ());
        projectiles.Add(projectile);
        var model = (GameObject)PoolService.Instantiate(LokiProjectile, projectile.transform.position, projectile.transform.rotation);
        model.transform.parent = projectile.transform;
        while (!ability.FinishedAction)
        {
            var t = ability.Args.Float;
            // Parabola in progress t: t 0 gives 0, t 0.5 gives MaxHeight, t 1 gives 0 again, for 0
            // to 1 progress.
            var height = 4 * MaxHeight * (t - (t * t));
            model.transform.localPosition = Vector3.up * height;
            TransformHelper.SetXY(projectile.transform, ability.Args.Position);
            yield return null;
        }
        // Removed from the list before being destroyed, so OnDestroy only handles projectiles
        // still in flight.
        projectiles.Remove(projectile);
        PoolService.Destroy(projectile);
    }

    /// <summary>
    /// Clears every projectile still in flight and the figure.
    /// </summary>
    private void OnDestroy()
    {
        for (var i = 0; i < projectiles.Count; i++)
        {
            PoolService.Destroy(projectiles[i]);
        }
        PoolService.Destroy(loki);
    }
}
