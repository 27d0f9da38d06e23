/*
 * Chooses and fills the preview for one upgrade: a unit, a spell, an ultimate, a pooled building
 * or the worker graphic. The UpgradeRule and IsWorker setters keep the rule mode and the worker
 * mode from being on together. Create builds the content that matches the rule's type and shows
 * each panel only when it ended up holding something. It then hands off to UpdateData for level
 * text, locked state, decolor and building stage. Put returns every pooled piece, so a caller
 * showing a different rule calls Put before setting UpgradeRule and calling Create.
 */
using System;
using Brimedor.Village;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Preview
{
[Serializable]
public class UpgradePreview
{
    [SerializeField] UnitPreview unit;
    [SerializeField] Transform villageEntityContent;
    VillageEntityRule villageEntityRule;
    VillageEntitySettings villageEntity;
    [SerializeField] SpellPreview spell;
    [SerializeField] SpellPreview ultimate;

    [SerializeField] GameObject workerContent;
    [NonSerialized] private bool isWorker;
    [NonSerialized] private UpgradeRule upgradeRule;
    [SerializeField] TextContent levelText;
    [SerializeField] ContentPanel locked;

    /// <summary>
    /// Setting true clears UpgradeRule; setting false leaves the rule as it is.
    /// </summary>
    public bool IsWorker
    {
        get { return isWorker; }
        set
        {
            isWorker = value;
            if (value)
            {
                UpgradeRule = null;
            }
        }
    }

    /// <summary>
    /// A non-null rule turns worker mode off; assigning null leaves isWorker unchanged.
    /// </summary>
    public UpgradeRule UpgradeRule
    {
        get { return upgradeRule; }
        set
        {
            upgradeRule = value;
            if (value != null)
            {
                isWorker = false;
            }
        }
    }
    
    public IAlpha MaterialEffect
    {
        get { return unit.MaterialEffect; }
    }

    void CreateBuilding(UpgradeRule rule)
    {
        if(rule.Type != UpgradeType.Building)
            return;
        
        villageEntityRule = BuildingService.GetVillageEntityRule(rule);

        if (villageEntityRule == null)
        {
            Log.Error("UpgradePreview", ErrorCode.NULL_REF, "Failed to find a villageEntity named " + rule.UpgradedEntityName);
            return;
        }
        
        // The instance is parented under villageEntityContent; Create later shows that container
        // only when this step produced an instance.
        villageEntity = PoolService.Get(villageEntityRule, villageEntityContent, true);

        if (villageEntity == null)
        {
            Log.Error("UpgradePreview", ErrorCode.NULL_REF, "Failed to find a villageEntity prefab for " + rule.UpgradedEntityName);
            return;
        }
    }

    void CreateWorker()
    {
        // Shows the worker object in worker mode and hides it otherwise, including when a rule is
        // set.
        if(workerContent != null)
            workerContent.SetActive(IsWorker);
    }

    /// <summary>
    /// Every part's put runs whatever type was created; the unit and building puts do nothing when
    /// they hold no instance.
    /// </summary>
    public void Put()
    {
        unit.PutUnit();

        PutBuilding();

        ultimate.PutSpell();
        spell.PutSpell();
    }

    void PutBuilding()
    {
        if (villageEntity != null)
        {
            PoolService.Put(villageEntityRule, villageEntity);
            villageEntity = null;
        }
    }

    public void Create(int level, int prefablevel, float decolorAmount = 0)
    {
        // With no rule (worker mode or unset) nothing is built, but the visibility pass below
        // still runs.
        if (UpgradeRule != null)
        {
            switch (UpgradeRule.Type)
            {
                case UpgradeType.Unit:
                    unit.CreateUnit(UpgradeRule);
                    break;

                case UpgradeType.Spell:
                    spell.CreateSpell(UpgradeRule);
                    break;

                case UpgradeType.Building:
                    CreateBuilding(UpgradeRule);
                    break;

                case UpgradeType.Ultimate:
                    ultimate.CreateSpell(UpgradeRule);
                    break;
            }
        }

        CreateWorker();

        // A panel is toggled only when it has content assigned, and is then shown exactly when it
        // holds a created item.
        if (ultimate.HasContent)
        {
            ultimate.SetActive(ultimate.HasSpell);
        }

        if (spell.HasContent)
        {
            spell.SetActive(spell.HasSpell);
        }

        if (unit.HasContent)
        {
            unit.SetActive(unit.HasUnit);
        }

        if (villageEntityContent != null)
        {
            villageEntityContent.gameObject.SetActive(villageEntity != null);
        }

        // Create forwards its level values to UpdateData, so callers need not call both.
        UpdateData(level, prefablevel, decolorAmount);
    }

    public void Collect()
    {
        unit.Celebrate();
    }

    public void UpdateData(int level, int prefabLevel, float decolorAmount = 0)
    {
        if(UpgradeRule == null)
            return;
        
        // existing means level 1 or higher. Locked shows only when the upgrade is neither owned
        // nor upgradable; for example, level 0 with CanUpgrade false shows the lock and hides the
        // level text.
        bool existing = level > 0;
        bool canUpgrade = Upgrades.Instance.CanUpgrade(Upgrades.Instance.Upgrade(UpgradeRule));
        if (locked != null && locked.HasContent)
        {
            locked.SetActive(!existing && !canUpgrade);
        }

        if (levelText != null && levelText.HasContent)
        {
            levelText.SetActive(existing || canUpgrade);
            // Level 0 is shown as 1, so an entry that is not yet owned but can be upgraded reads
            // as level 1.
            levelText.SetParameter(Mathf.Max(1, level));
        }
        
        switch (UpgradeRule.Type)
        {
            case UpgradeType.Unit:
                if (unit != null)
                {
                    unit.SetDecolor(decolorAmount);
                }
                break;

            case UpgradeType.Spell:
                if (spell != null)
                {
                    spell.SetDecolor(decolorAmount);
                }
                break;

            case UpgradeType.Building:
                if (villageEntity != null)
                {
                    villageEntity.SetDecolor(decolorAmount);
                    // Only buildings use prefabLevel; it goes to UpdateBuilding to pick the
                    // building's visual stage.
                    villageEntity.UpdateBuilding(prefabLevel);
                }
                break;

            case UpgradeType.Ultimate:
                if (ultimate != null)
                {
                    ultimate.SetDecolor(decolorAmount);
                }
                break;
        }
    }

    public void UpdateUnitAlpha(float alpha)
    {
        unit.SetAlpha(alpha);
    }
}
}
