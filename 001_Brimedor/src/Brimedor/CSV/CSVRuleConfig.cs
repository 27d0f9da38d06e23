/*
 * Fixed folder paths, property names and reserved characters, plus a few values computed once when
 * the class initializes.
 */
using UnityEngine;
namespace Brimedor.CSV
{
	public static class CSVRuleConfig
	{
		public const string CSVRootFolder = "Assets/Rules/Spreadsheets/";
		public const string JsonRuleTemplateFolder = "Assets/Rules/Templates/";
		public const string JsonRuleCacheFolder = "/../Brimedor/Cache/Rules/Json/";
		public const string JsonRuleSourceFolder = "Assets/Rules/JsonSource/";

        /// <summary>
        /// Cuts Unity's Application.dataPath at its last "/Assets" and appends '/', so
        /// "/work/game/Assets" gives "/work/game/". A dataPath without "/Assets" makes LastIndexOf
        /// return -1 and Substring throw during class initialization.
        /// </summary>
        public static readonly string ProjectFolder = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/Assets")) + '/';

		public static readonly string[] IgnoreTables = { "localisation" };

		public static readonly string[] IgnoreRulePrefixes = { "Troll", "Viking" };
		public static readonly string[] NonJsonSpecialChars = { "<", ">", "[&", ExternalIDChar.ToString() };
		public static readonly string[] RoutingSpecialChars = { "_", "/", @"\", ".", RouteSeperatorChars, ",", ExternalIDChar.ToString() };

		/// <summary>
		/// Each group is joined with ", ", but the groups are concatenated with no separator,
		/// giving "Troll, Viking&lt;, &gt;, [&amp;, $_, /, ...". Static readonly fields initialize
		/// in textual order, so the arrays used here must stay declared above this line.
		/// </summary>
		public static readonly string SpecialChars = string.Join(", ", CSVRuleConfig.IgnoreRulePrefixes) + string.Join(", ", NonJsonSpecialChars) + string.Join(", ", RoutingSpecialChars);

		public const string ParametersPropertyName = "_parameters";
		public const string SourcePropertyName = "_source";
		public const string DestinationPropertyName = "_destination";
		public const string CSVTableNameProperty = "Name";
		public const string TemplateNameSuffix = "Template";
		public const string IgnoreFolder = "Disabled";

		public const char ExternalIDChar = '$';
		public const string RouteSeperatorChars = ":";
		public const string TemplateMultiEntryChars = "[]";
	}
}
