/*
 * Village debug label that shows a building's harvested amount against its level's capacity on two
 * lines: the counts with the currency type, then the fill percentage.
 */
using Brimedor.Village;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Debug
{
    public class DebugResourceCount : DebugVillageText
    {
        protected override string UpdateText(VillageBuildingEntity entity)
        {
            var upgrade = entity.Upgrade;
            var levelRule = BuildingService.LevelRule(upgrade);
            if (levelRule == null)
            {
                Log.WarnNullRef(LogTag.Village, "levelRule", this);
                return string.Empty;
            }
            var harvestAmount = upgrade.HarvestAmount;
            // The float cast avoids integer division: 250 harvested of a 1000 capacity gives 0.25,
            // which P1 prints as 25.0%.
            float ratio = (float)harvestAmount.Value / levelRule.CurrencyCapacity;
            return string.Format("{0:N0} / {1:N0} {2}\n{3:P1}", harvestAmount.Value, levelRule.CurrencyCapacity, harvestAmount.FormattedType(), ratio);
        }

        protected override bool IsRendering(VillageBuildingEntity entity)
        {
            var amount = entity.Upgrade.HarvestAmount;
            // Negative amounts hide the label even when village info is enabled.
            return base.IsRendering(entity) && amount.Value >= 0;
        }
    }
}
