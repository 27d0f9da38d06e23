/*
 * Plays mojo collection in pooled stages: Harvest spawns a HarvestEffect at a field point, the
 * first EndEffect spawns a HarvestIconEffect on the mojo icon, and the second EndEffect pools that
 * one.
 */
using Brimedor.Village;
using UnityEngine;

/// <summary>
/// The battle's twin of HarvestingEffectManager: mojo particles fly from a field position to the
/// mojo icon.
/// </summary>
public class MojoEffectManager : Singleton<MojoEffectManager>
{
    [SerializeField]
    Transform uiContent;

    [SerializeField]
    HarvestResource mojo;

    [SerializeField]
    AnimationCurve spawnMultiplier;

    public void Harvest(Vector2 position, int amount)
    {
        if (amount <= 0) { return; }

        if (mojo == null) {
            Log.ErrorNullRef("Harvest", "HarvestResource for mojo", this);
            return;
        }

        // The curve maps the amount to a particle count, floored, so a curve value of 3.7 gives 3.
        int spawnAmount = Mathf.FloorToInt(spawnMultiplier.Evaluate(amount));

        // Position is read as a world point and made local to uiContent, because Get places by
        // local position.
        Vector3 from = uiContent.InverseTransformPoint(position);
        HarvestEffect harvestEffect = PoolService.Get<HarvestEffect>(mojo.Prefab, uiContent, from,
                                                                    Quaternion.identity, Vector3.one);

        harvestEffect.Village = false;
        harvestEffect.HarvestResource = mojo;
        harvestEffect.Initialize(spawnAmount);
    }

    public void EndEffect(HarvestEffect harvestEffect)
    {
        HarvestIconEffect effect = PoolService.Get<HarvestIconEffect>(harvestEffect.HarvestResource.IconEffectPrefab, uiContent,
                                                                      harvestEffect.HarvestResource.Icon.position,
                                                                      Quaternion.identity, Vector3.one);

        effect.Village = false;
        // Get applied the icon's world position as a local one; this puts the effect on the icon
        // itself.
        effect.Transform.position = harvestEffect.HarvestResource.Icon.position;
        effect.IsActivated = true;
    }

    public void EndEffect(HarvestIconEffect harvestEffect)
    {
        // Pooled under its own Prefab, so a later Get of that prefab reuses it.
        PoolService.Put(harvestEffect.Prefab, harvestEffect.GameObject);
    }
}
