/*
 * Village debug label that lists, for each currency stored at the building's level, the current
 * amount against the capacity and as a percentage.
 */
using System.Text;
using Brimedor.Village;
using TrollsModel.Rules;

namespace Brimedor.Debug
{

    public class DebugStorageCount : DebugVillageText
    {
        protected override string UpdateText(VillageBuildingEntity entity)
        {
            var levelRule = BuildingService.LevelRule(entity.Upgrade);
            if (levelRule == null)
                return string.Empty;
            var storage = levelRule.Storage;
            if (storage == null)
                return string.Empty;
            // Ten is only the starting capacity; the builder grows as lines are added.
            StringBuilder sb = new StringBuilder(10);
            foreach (var keyValuePair in storage)
            {
                var value = Currencies.Get(keyValuePair.Key);
                float ratio = (float)value / keyValuePair.Value;
                // Each currency yields two lines, the counts and then the percentage, because the
                // format's own newline is followed by AppendLine.
                sb.AppendLine(string.Format("{0:N0} / {1:N0} {2}\n{3:P1}", value, keyValuePair.Value, CurrencyValue.Format(keyValuePair.Key, 0), ratio));
            }
            return sb.ToString();
        }
    }
}
