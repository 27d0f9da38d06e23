/*
 * Shows a pooled unit model as a preview inside a content panel. CreateUnit gets the unit rule
 * from an upgrade rule and takes an instance from the pool under the configured parent. It then
 * sets the render layer and sort orders and wires the optional button to step through preview
 * animations. PutUnit returns the instance to the pool using the same rule. SetDecolor and
 * Celebrate do nothing until CreateUnit has succeeded.
 */
using System;
using Brimedor.Tutorial;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Preview
{
[Serializable]
public class UnitPreview : ContentPanel
{
    /// <summary>
    /// Kept after CreateUnit so PutUnit can pass the same rule back to PoolService.Put.
    /// </summary>
    UnitRule unitRule;
    UnitSettings unit;

    [SerializeField] Transform parent;
    [SerializeField, SortingLayer] int sortingLayerID;
    [SerializeField] int sortOrder;
    [SerializeField, Layer] int layerId;
    [SerializeField] ButtonContent button;

    int currentAnimationIndex = 0;

    public bool HasUnit
    {
        get { return unit != null; }
    }
    
    public IAlpha MaterialEffect
    {
        get { return unit; }
    }

    public void SetDecolor(float amount)
    {
        if (unit != null)
        {
            unit.SetDeColor(amount);
        }
    }

    public void CreateUnit(UpgradeRule upgradeRule)
    {
        // Only unit upgrades are shown here; any other type leaves unitRule and unit unchanged.
        if(upgradeRule.Type != UpgradeType.Unit)
            return;
        
        unitRule = UnitService.GetRule(upgradeRule);

        if (unitRule == null)
        {
            Log.Error("Village", ErrorCode.NULL_REF, "Failed to find a troll named " + upgradeRule.UpgradedEntityName);
            return;
        }
        
        unit = PoolService.Get(unitRule, parent, Vector3.zero);

        // If the pool gives nothing back, unitRule stays set while unit is null, so HasUnit is
        // false and PutUnit does nothing.
        if (unit == null)
        {
            Log.Error("Village", ErrorCode.NULL_REF, "Failed to find a unit prefab for " + upgradeRule.UpgradedEntityName);
            return;
        }

        unit.UpdateLayer(layerId);
        // The shadow gets sortOrder and the body gets sortOrder + 1 on the same sorting layer, so
        // the body draws over its shadow; for example, sortOrder 10 gives shadow 10 and body 11.
        unit.UpdateShadowSortOrder(sortingLayerID, sortOrder);
        unit.UpdateSortOrder(sortingLayerID, sortOrder + 1);

        unit.Preview = true;

        if (button != null)
        {
            button.SetListener(OnButtonClicked);
        }
    }

    void OnButtonClicked()
    {
        // Each click passes the next index (0, then 1, then 2); neither CreateUnit nor PutUnit
        // resets the counter.
        unit.PlayPreviewAnimation(currentAnimationIndex++, 1f, false, 0f);
    }
    
    
    public void PutUnit()
    {
        if (unit != null)
        {
            PoolService.Put(unitRule, unit);
            // Cleared so HasUnit turns false and a second PutUnit cannot return the same instance
            // again.
            unit = null;
        }
    }

    public void Celebrate()
    {
        if (unit != null)
        {
            unit.Celebrate(0f);
        }
    }
    
    public void SetAlpha(float alpha)
    {
        unit.SetAlpha(alpha);
    }
}
}
