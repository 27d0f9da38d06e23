/*
 * Holds string constants that name the rule spreadsheets, and maps a SpreadsheetType to a key
 * string through TryGetFromType, which reports whether that type has a mapping.
 */
namespace Brimedor.CSV
{
    public class CSVKeys
    {
        public const string PowerCurveRules = "PowerCurveRules";
        public const string TrollUnitRukes = "TrollUnitRules";
        public const string VikingUnitRules = "VikingUnitRules";
        public const string BuffRules = "BuffRules";
        public const string AchievementRules = "AchievementRules";
        public const string UpgradeRules = "UpgradeRules";

      /// <summary>
      /// Returns true for the four types listed in the switch and false for any other type, such as
      /// UpgradeRules or AchievementRules.
      /// </summary>
      public static bool TryGetFromType(SpreadsheetType type, out string googleKey)
        {
            // Set first so the out value is assigned on the false path too, as C# requires for out
            // parameters.
            googleKey = string.Empty;
            switch (type)
            {
                case SpreadsheetType.PowerCurveRules:
                    googleKey = "";
                    return true;
                case SpreadsheetType.TrollUnitRules:
                    googleKey = "";
                    return true;
                case SpreadsheetType.VikingUnitRules:
                    googleKey = "";
                    return true;
                case SpreadsheetType.BuffRules:
                    googleKey = "";
                    return true;
                default:
                    return false;
            }
        }
    }
}
