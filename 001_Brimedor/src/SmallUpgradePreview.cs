/*
 * Previews an upgrade's subject by showing at most one of a spell slot, a unit slot, a pooled
 * building model or a worker image. Setting a non-null UpgradeRule clears the worker flag, and
 * setting IsWorker true clears the rule; each change redraws. UpdateData pushes decolor and prefab
 * level to a building only. CreateBuilding overwrites the held building, and Put is what returns
 * it to the pool, so Put has to come before a new building rule is assigned.
 */
using System;
using Brimedor.Village.UI;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SmallUpgradePreview
{
    /// <summary>
    /// ContentPanel wrapping one Image whose sprite is set to a slot icon.
    /// </summary>
    [Serializable]
    public class SlotPreview : Brimedor.ContentPanel
    {
        [SerializeField] private Image image;

        public Image Image
        {
            get { return image; }
            set { image = value; }
        }

        public void UpdateSprite(Sprite sprite)
        {
            Image.sprite = sprite;
        }
    }

    [SerializeField] private SlotPreview unit;
    [SerializeField] private SlotPreview spell;
    [SerializeField] private GameObject workerContent;
    [NonSerialized] private bool isWorker;

    [RequiredField]
    [SerializeField] private GameObject villageEntityContent;
    [SerializeField] private Transform villageEntityParent; 
    /// <summary>
    /// Building instance taken from the pool and kept beside its rule, so PutBuilding returns it
    /// under the same rule.
    /// </summary>
    private Brimedor.Village.VillageEntitySettings villageEntity;
    private TrollsModel.VillageEntityRule villageEntityRule;

    [NonSerialized] private UpgradeRule upgradeRule;

    public SlotPreview Unit
    {
        get { return unit; }
        set { unit = value; }
    }

    public SlotPreview Spell
    {
        get { return spell; }
        set { spell = value; }
    }

    public bool IsWorker
    {
        get { return isWorker; }
        set
        {
            isWorker = value;
            // Clearing the rule triggers a redraw in which the worker image is shown.
            if (value) { UpgradeRule = null; }
        }
    }

    public UpgradeRule UpgradeRule
    {
        get { return upgradeRule; }
        set
        {
            upgradeRule = value;
            if(value != null) { isWorker = false; }
            UpdateLayout();
        }
    }

    private void UpdateLayout()
    {
        Spell.SetActive(UpgradeRule != null && UpgradeRule.Type == UpgradeType.Spell);
        Unit.SetActive(UpgradeRule != null && UpgradeRule.Type == UpgradeType.Unit);
        villageEntityContent.SetActive(UpgradeRule != null && UpgradeRule.Type == UpgradeType.Building);
        workerContent.SetActive(IsWorker);

        if(UpgradeRule == null) { return; }

        // Every non-unit rule reaches CreateBuilding through the else branch, and that method
        // returns at once unless the type is Building. For example, a Spell rule sets its sprite
        // and then CreateBuilding exits.
        if (UpgradeRule != null && UpgradeRule.Type == UpgradeType.Spell)
        {
            Spell.UpdateSprite(Brimedor.Village.UI.SlotIcon.Get(UpgradeRule.UpgradedEntityName));
        }
        if (UpgradeRule != null && UpgradeRule.Type == UpgradeType.Unit)
        {
            Unit.UpdateSprite(Brimedor.Village.UI.SlotIcon.Get(UpgradeRule.UpgradedEntityName));
        }
        else
        {
            CreateBuilding(UpgradeRule);
        }
    }

    private void CreateBuilding(UpgradeRule rule)
    {
        if(rule.Type != UpgradeType.Building) { return; }
        villageEntityRule = Brimedor.BuildingService.GetVillageEntityRule(rule);
        if (villageEntityRule == null)
        {
            Log.Error("UpgradePreview", ErrorCode.IDontKnow, "Failed to find a villageEntity named " + rule.UpgradedEntityName);
            return;
        }
        villageEntity = PoolService.Get(villageEntityRule, villageEntityParent, true);
        if (villageEntity == null)
        {
            Log.Error("UpgradePreview", ErrorCode.IDontKnow, "Failed to find a villageEntity prefab for " + rule.UpgradedEntityName);
            return;
        }
    }

    public void UpdateData(int level, int prefabLevel, float decolorAmount = 0)
    {
        // With no rule, as for a worker, nothing is updated.
        if (UpgradeRule == null) { return; }
        switch (UpgradeRule.Type)
        {
            case UpgradeType.Unit:
                break;
            case UpgradeType.Spell:
                break;
            case UpgradeType.Building:
                villageEntity.SetDecolor(decolorAmount);
                villageEntity.UpdateBuilding(prefabLevel);
                break;
            case UpgradeType.None:
                break;
        }
    }

    public void Put()
    {
        PutBuilding();
    }

    private void PutBuilding()
    {
        if(villageEntity != null)
        {
            PoolService.Put(villageEntityRule, villageEntity);
            villageEntity = null;
        }
    }
}
