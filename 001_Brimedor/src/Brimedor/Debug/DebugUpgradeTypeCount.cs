/*
 * Village debug label that shows how many buildings of this building's upgrade type are unlocked
 * out of the total, for example "2 / 5 Unlocked".
 */
using Brimedor.Village;

namespace Brimedor.Debug
{
    public class DebugUpgradeTypeCount : DebugVillageText
    {
        protected override string UpdateText(VillageBuildingEntity entity)
        {
            var count = PlayerEntityService.Count(entity.UpgradeType);
            var unlocked = PlayerEntityService.CountUnlocked(entity.UpgradeType);
            return string.Format("{0} / {1} Unlocked", unlocked, count);
        }
    }
}
