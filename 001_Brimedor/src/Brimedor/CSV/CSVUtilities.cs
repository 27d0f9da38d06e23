/*
 * Helpers for rule spreadsheets that have been loaded as a sheet: a SortedDictionary from row
 * index to a SortedDictionary from column index to cell text. GetStartAndEndIndexesOfTable scans
 * column 0 for marker rows and blank rows to find table row ranges, and SplitVertical copies each
 * range out with the ranged CopyCSV; RemoveUntilIndexOf drops the leading rows before a marker.
 * Other helpers turn percent text into fractions, parse bracketed indexers and "file:path" routes,
 * and build rule and template paths from Application.dataPath. The file searches walk folders on
 * disk and skip any file whose folder path contains "disabled" in any letter case.
 * IsCSVLoggingVerbose is the one piece of static state, read by LogVerbose and RemoveUntilIndexOf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
namespace Brimedor.CSV
{
    public class CSVUtilities
    {
        public const char Separator = ',';
        /// <summary>
        /// Public and static, so one setting is shared by every caller in the process.
        /// </summary>
        public static bool IsCSVLoggingVerbose = false;

        /// <summary>
        /// Because of the Conditional attribute, call sites are dropped unless UNITY_EDITOR is
        /// defined, and their message arguments are then not evaluated either.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void LogVerbose(string message)
        {
            if (CSVUtilities.IsCSVLoggingVerbose)
            {
            }
        }

        /// <summary>
        /// Only values containing '%' are converted; all other text is returned as it came in.
        /// </summary>
        public static string CleanCSVFormat(string csvParamValue)
        {
            if (csvParamValue.Contains("%"))
            {
                csvParamValue = CSVUtilities.ConvertCSVSingleFormat(csvParamValue);
            }
            return csvParamValue;
        }

        /// <summary>
        /// Turns a leading-number percent into its fraction as invariant text. "50%" parses as int
        /// 50 and gives "0.5"; "12.5%" fails the int parse, parses as float 12.5 and gives "0.125".
        /// Any text after the '%' is dropped.
        /// </summary>
        private static string ConvertCSVSingleFormat(string csvParamValue)
        {
            int percentIndex = csvParamValue.IndexOf("%");
            // The value must start with a digit, so "%5" or "-5%" comes back unchanged.
            if (percentIndex != -1 && char.IsNumber(csvParamValue[0]))
            {
                string arg = csvParamValue.Substring(0, percentIndex);
                float fraction;
                int wholePercent;
                if (!int.TryParse(arg, out wholePercent))
                {
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out fraction))
                    {
                        // A prefix that is neither an int nor a float, such as "1x" in "1x%",
                        // yields "0".
                        fraction = 0f;
                    }
                }
                else
                {
                    fraction = wholePercent;
                }
                fraction *= 0.01f;
                // The result is formatted with the invariant culture, so the decimal separator
                // is always '.'.
                return fraction.ToString(CultureInfo.InvariantCulture);
            }
            return csvParamValue;
        }

        /// <summary>
        /// True if the value contains any configured non-JSON character, routing character or
        /// ignore-rule prefix. The checks are substring matches, so a prefix that sits in the
        /// middle of the text also counts.
        /// </summary>
        public static bool ContainsSpecialChars(string value)
        {
            return CSVUtilities.ContainsAny(value, CSVRuleConfig.NonJsonSpecialChars) || CSVUtilities.ContainsAny(value, CSVRuleConfig.RoutingSpecialChars) || CSVUtilities.ContainsAny(value, CSVRuleConfig.IgnoreRulePrefixes);
        }

        /// <summary>
        /// Each entry is searched for with string.Contains. An empty array gives false, and an
        /// empty-string entry matches any value.
        /// </summary>
        public static bool ContainsAny(string value, params string[] chars)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                string part = chars[i];
                if (value.Contains(part))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a sheet that stacks several tables vertically into one dictionary per table. The
        /// original row keys are kept in each copy. The list follows the enumeration order of the
        /// range dictionary, with one entry per start/end pair.
        /// </summary>
        public static List<SortedDictionary<int, SortedDictionary<int, string>>> SplitVertical(string tableSeperatorChars, SortedDictionary<int, SortedDictionary<int, string>> csvDict)
        {
            List<SortedDictionary<int, SortedDictionary<int, string>>> list = new List<SortedDictionary<int, SortedDictionary<int, string>>>();
            Dictionary<int, int> startAndEndIndexesOfTable = CSVUtilities.GetStartAndEndIndexesOfTable(tableSeperatorChars, csvDict);
            // With no separator rows, the whole sheet is returned as a single table after logging
            // an error, without going through the loop or the count check below.
            if (startAndEndIndexesOfTable.Count == 0)
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "No indexes found, attempting to parse the table as normal. Does this table contain the seperater chars: " + tableSeperatorChars, null);
                list.Add(csvDict);
                return list;
            }
            foreach (KeyValuePair<int, int> current in startAndEndIndexesOfTable)
            {
                SortedDictionary<int, SortedDictionary<int, string>> sortedDictionary = CSVUtilities.CopyCSV(csvDict, current.Key, current.Value);
                // A range that copies to null or to no rows throws instead of adding an empty
                // table, so every returned table has at least one row.
                if (sortedDictionary == null)
                {
                    throw new FormatException(string.Concat(new object[]
                    {
                        "Could not copy CSV - csv returned null. CSV is of length: ",
                        csvDict.Count,
                        " between indexes: ",
                        current.Key,
                        " , ",
                        current.Value
                    }));
                }
                if (sortedDictionary.Count == 0)
                {
                    throw new FormatException(string.Concat(new object[]
                    {
                        "Could not copy CSV - csv returned empty. CSV is of length: ",
                        csvDict.Count,
                        " between indexes: ",
                        current.Key,
                        " , ",
                        current.Value
                    }));
                }
                list.Add(sortedDictionary);
            }
            if (startAndEndIndexesOfTable.Count != list.Count)
            {
                throw new InvalidOperationException("Tables were not split for each index pair. " + startAndEndIndexesOfTable.Count + " vs " + list.Count);
            }
            return list;
        }

        /// <summary>
        /// Returns a copy without the rows that come before the first row whose column 0 contains
        /// firstRowChars. The marker row and every row after it stay. The match is case-sensitive,
        /// unlike GetStartAndEndIndexesOfTable. If no row matches, the result is empty. Every row
        /// visited must have a column keyed 0.
        /// </summary>
        public static SortedDictionary<int, SortedDictionary<int, string>> RemoveUntilIndexOf(string firstRowChars, SortedDictionary<int, SortedDictionary<int, string>> csvDict)
        {
            SortedDictionary<int, SortedDictionary<int, string>> sortedDictionary = CSVUtilities.CopyCSV(csvDict);
            int firstColumn = 0;
            foreach (int current in csvDict.Keys)
            {
                if (csvDict[current][firstColumn].Contains(firstRowChars))
                {
                    if (CSVUtilities.IsCSVLoggingVerbose)
                    {
                    }
                    break;
                }
                // Rows are removed from the copy while the loop enumerates the original, so the
                // enumeration is not disturbed.
                sortedDictionary.Remove(current);
            }
            return sortedDictionary;
        }

        /// <summary>
        /// Returns every file under folderPath whose path ends with extension, with slashes
        /// normalised to '/'. A missing folder gives an empty list. The EndsWith test is
        /// case-sensitive, so ".dll" does not match "x.DLL".
        /// </summary>
        public static List<string> FindFilesInDirectories(string folderPath, string extension, SearchOption depth = SearchOption.AllDirectories)
        {
            List<string> list = new List<string>();
            if (!Directory.Exists(folderPath))
            {
                return list;
            }
            string[] files = Directory.GetFiles(folderPath, "*.*", depth);
            for (int i = 0; i < files.Length; i++)
            {
                string filePath = files[i];
                int lastSlash = filePath.LastIndexOf("/");
                int lastBackslash = filePath.LastIndexOf("\\");
                // The later of the two separators marks where the file name starts, so paths that
                // mix '/' and '\' are handled.
                int startIndex = (lastSlash > lastBackslash) ? lastSlash : lastBackslash;
                // Only the folder part is tested, so a file named "disabled.csv" is kept, but
                // everything under a folder such as "Old_Disabled/" is skipped.
                if (!filePath.Substring(0, startIndex).ToLowerInvariant().Contains("Disabled".ToLowerInvariant()))
                {
                    if (filePath.EndsWith(extension))
                    {
                        list.Add(filePath.Replace("\\", "/"));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first file, in Directory.GetFiles order, whose path ends with name + "." +
        /// extension. The extension is passed without a dot; FindCSV passes "csv". A missing folder
        /// returns null, while no match returns an empty string, so callers must handle both.
        /// Because the test is a suffix match, name "UnitRules" also matches "TrollUnitRules.csv".
        /// </summary>
        public static string FindFileInDirectories(string name, string folderPath, string extension, SearchOption depth = SearchOption.AllDirectories)
        {
            string result = string.Empty;
            string value = name + "." + extension;
            if (!Directory.Exists(folderPath))
            {
                return null;
            }
            string[] files = Directory.GetFiles(folderPath, "*.*", depth);
            for (int i = 0; i < files.Length; i++)
            {
                string filePath = files[i];
                int lastSlash = filePath.LastIndexOf("/");
                int lastBackslash = filePath.LastIndexOf("\\");
                int startIndex = (lastSlash > lastBackslash) ? lastSlash : lastBackslash;
                if (!filePath.Substring(0, startIndex).ToLowerInvariant().Contains("Disabled".ToLowerInvariant()))
                {
                    if (filePath.EndsWith(value))
                    {
                        result = filePath.Replace("\\", "/");
                        break;
                    }
                }
            }
            return result;
        }

        public static string GetRuleFolder()
        {
            // Application.dataPath points at the project's Assets folder. Cutting at the last
            // "Assets" keeps the trailing slash, so "C:/Proj/Assets" becomes "C:/Proj/".
            string projectRoot = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.LastIndexOf("Assets"));
            // The cache lives inside the project root, beside the Assets folder.
            return projectRoot + "Brimedor/Cache/Rules/Json/";
        }

        public static string GetTemplateFolder()
        {
            string projectRoot = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets"));
            return projectRoot + "Assets/Rules/Templates/";
        }

        /// <summary>
        /// Returns the enum value as an int. Any failure, such as an unknown or differently cased
        /// name, returns 0, which cannot be told apart from a member whose value is 0. An enum
        /// whose underlying type is not int fails the unboxing cast, and that also yields 0.
        /// </summary>
        public static int TryParseEnum(Type enumType, string enumValue)
        {
            int result = 0;
            try
            {
                result = (int)Enum.Parse(enumType, enumValue);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// For example, "UnitRules_Humans" gives "UnitRules" if that member exists; otherwise the
        /// error is logged and an empty string is returned.
        /// </summary>
        public static string FileNameToEnumString(string filename)
        {
            SpreadsheetType spreadsheetType;
            if (CSVUtilities.CSVFileNameToRuleFileType(filename, out spreadsheetType))
            {
                return spreadsheetType.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses the text before the first '_' as a SpreadsheetType name. On failure the out value
        /// is still PowerCurveRules, so callers must check the return value. Enum.Parse also
        /// accepts numeric text, so "3_x" yields value 3 even if no member has it.
        /// </summary>
        public static bool CSVFileNameToRuleFileType(string filename, out SpreadsheetType type)
        {
            type = SpreadsheetType.PowerCurveRules;
            if (!filename.Contains("_"))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Filename does not contain the seperator '_', with a rule prefix", null);
                return false;
            }
            string[] parts = filename.Split(new char[]
            {
                '_'
            });
            try
            {
                type = (SpreadsheetType)Enum.Parse(typeof(SpreadsheetType), parts[0]);
            }
            catch
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Not a valid rulefile: " + parts[0], null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a project-relative asset path, for example "Units" gives
        /// "Assets/Rules/Templates/UnitsTemplate.json". An empty name is logged but still produces
        /// a path.
        /// </summary>
        public static string GetJSONRuleTemplateAssetPath(string name, bool removePrefix = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Name of the rule template file was null.", null);
            }
            if (removePrefix)
            {
                name = CSVUtilities.RemoveRuleIgnorePrefixes(name);
            }
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            value.Append("Assets/Rules/Templates/");
            value.Append(name);
            value.Append("Template");
            value.Append(".json");
            return value.ToString();
        }

        /// <summary>
        /// This path is relative to Application.dataPath, with "/../" stepping out of Assets. It
        /// names the same file that GetJSONRuleFilePath returns, inside GetRuleFolder.
        /// </summary>
        public static string GetJSONRuleAssetPath(string name, bool removePrefix = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Name of the rule file was null.", null);
            }
            if (removePrefix)
            {
                name = CSVUtilities.RemoveRuleIgnorePrefixes(name);
            }
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            value.Append("/../Brimedor/Cache/Rules/Json/");
            value.Append(name);
            value.Append(".json");
            return value.ToString();
        }

        /// <summary>
        /// Absolute form of GetJSONRuleTemplateAssetPath, rooted at the project folder, so the file
        /// lands in GetTemplateFolder.
        /// </summary>
        public static string GetJSONRuleTemplateFilePath(string name, bool removePrefix = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Name of the rule template file was null.", null);
            }
            if (removePrefix)
            {
                name = CSVUtilities.RemoveRuleIgnorePrefixes(name);
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string projectRoot = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets"));
            stringBuilder.Append(projectRoot);
            stringBuilder.Append("Assets/Rules/Templates/");
            stringBuilder.Append(name);
            stringBuilder.Append("Template");
            stringBuilder.Append(".json");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Absolute form of GetJSONRuleAssetPath: Application.dataPath followed by the same suffix.
        /// </summary>
        public static string GetJSONRuleFilePath(string name, bool removePrefix = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Name of the rule file was null.", null);
            }
            if (removePrefix)
            {
                name = CSVUtilities.RemoveRuleIgnorePrefixes(name);
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(Application.dataPath);
            stringBuilder.Append("/../Brimedor/Cache/Rules/Json/");
            stringBuilder.Append(name);
            stringBuilder.Append(".json");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The loaded rule set behind a rule file, e.g. "UnitRules" gives Rules.Units.
        /// </summary>
        public static object GetRules(string ruleFile)
        {
            // Looks up a public static property on Rules by reflection. Replace changes every
            // occurrence of "Rules" in the name, not only the last one. If no property matches,
            // GetProperty returns null and the GetValue call throws NullReferenceException.
            return typeof(Rules).GetProperty(ruleFile.Replace("Rules", "s")).GetValue(null, null);
        }

        /// <summary>
        /// Only the first prefix in config order that the name starts with is handled. Replace then
        /// removes every occurrence of that prefix in the name, not just the leading one.
        /// </summary>
        public static string RemoveRuleIgnorePrefixes(string name)
        {
            string[] ignoreRulePrefixes = CSVRuleConfig.IgnoreRulePrefixes;
            for (int i = 0; i < ignoreRulePrefixes.Length; i++)
            {
                string prefix = ignoreRulePrefixes[i];
                if (name.StartsWith(prefix))
                {
                    return name.Replace(prefix, string.Empty);
                }
            }
            return name;
        }

        /// <summary>
        /// Does the same test as ContainsAny with NonJsonSpecialChars, but it needs an instance.
        /// </summary>
        public bool ContainsNonJsonCharacters(string json)
        {
            string[] nonJsonSpecialChars = CSVRuleConfig.NonJsonSpecialChars;
            for (int i = 0; i < nonJsonSpecialChars.Length; i++)
            {
                string value = nonJsonSpecialChars[i];
                if (json.Contains(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns "Assets/"-relative paths by default, or absolute paths built from
        /// Application.dataPath. TrollUnitRules and VikingUnitRules both map to
        /// Resources/Rules/UnitRules.json. The template flag only matters for TrollUnitRules, whose
        /// template is at Rules/UnitRulesTemplate.json outside Resources. Every other type uses its
        /// member name, for example "Assets/Resources/Rules/PowerCurveRules.json".
        /// </summary>
        public static string GetJSONFilepath(SpreadsheetType type, bool withApplicationPath = false, bool templateVersion = false)
        {
            string root = string.Empty;
            if (!withApplicationPath)
            {
                root = "Assets/";
            }
            else
            {
                root = Application.dataPath + "/";
            }
            if (templateVersion && type == SpreadsheetType.TrollUnitRules)
            {
                return root + "Rules/UnitRulesTemplate.json";
            }
            if (type == SpreadsheetType.TrollUnitRules)
            {
                return root + "Resources/Rules/UnitRules.json";
            }
            if (type == SpreadsheetType.VikingUnitRules)
            {
                return root + "Resources/Rules/UnitRules.json";
            }
            return root + "Resources/Rules/" + type.ToString() + ".json";
        }

        /// <summary>
        /// Debug dump between start and end banners. Row 3 with cells "a" and "b" prints as "[3] a
        /// b.".
        /// </summary>
        public static string CSVDictToString(SortedDictionary<int, SortedDictionary<int, string>> csvDict)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendLine(".........[Start]...........");
            foreach (KeyValuePair<int, SortedDictionary<int, string>> row in csvDict)
            {
                stringBuilder.Append("[" + row.Key + "]");
                foreach (KeyValuePair<int, string> cell in row.Value)
                {
                    stringBuilder.Append(" " + cell.Value);
                }
                stringBuilder.AppendLine(".");
            }
            stringBuilder.AppendLine(".........[EoT]...........");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Splits at the first colon, so "Units:troll.hp" gives file "Units" and path "troll.hp". A
        /// missing colon, or a colon at position 0, returns false and leaves both refs unchanged.
        /// </summary>
        public bool GetRouteStrings(string str, ref string file, ref string path)
        {
            int pathStart = str.IndexOf(":") + 1;
            if (pathStart > 1)
            {
                file = str.Substring(0, pathStart - 1);
                path = str.Substring(pathStart);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the integer between the first '[' and the first ']'. indexOf receives the '['
        /// position, or -1 if there is none. For example, "Items[3]" sets indexOf to 5 and returns
        /// 3. A missing ']' is logged and returns -1. "[]" returns -1 and is logged only when
        /// errorWithoutIndex is set. Non-integer content such as "[a]" returns -1 silently.
        /// </summary>
        public static int GetIndexer(string str, ref int indexOf, bool errorWithoutIndex = true)
        {
            indexOf = str.IndexOf("[");
            if (indexOf == -1)
            {
                return -1;
            }
            int closeIndex = str.IndexOf("]");
            if (closeIndex == -1)
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Invalid indexer - no closing bracket ']'", null);
                return closeIndex;
            }
            if (closeIndex == indexOf + 1)
            {
                if (errorWithoutIndex)
                {
                    Log.Error("CSV", ErrorCode.InvalidValue, "Invalid indexer - no indexer inside of square brackets '[]'", null);
                }
                return -1;
            }
            string value = str.Substring(indexOf + 1, closeIndex - indexOf - 1);
            int result;
            if (int.TryParse(value, out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// Returns the text between the first '[' and the first ']'. In "Items[abc]" the start is 6
        /// and ']' is at 9, so the length is 3 and the result is "abc". With no ']' or with empty
        /// brackets it returns false and an empty string. With no '[' the start is 0, so "ab]"
        /// returns true with "ab".
        /// </summary>
        public static bool GetIndexedString(string value, out string unindexedValue)
        {
            int start = value.IndexOf("[") + 1;
            int length = value.IndexOf("]");
            if (length == -1)
            {
                unindexedValue = string.Empty;
                return false;
            }
            length -= start;
            if (length <= 0)
            {
                unindexedValue = string.Empty;
                return false;
            }
            unindexedValue = value.Substring(start, length);
            return true;
        }

        /// <summary>
        /// Returns the assembly-qualified name of the first type whose simple name ends with
        /// typeName. Because this is a suffix match, a short name can match an unrelated type.
        /// Assemblies already loaded are searched first, then every .dll under Assets/Plugins. If
        /// nothing matches, an empty string is returned.
        /// </summary>
        public static string GetTypeNameFromAll(string typeName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types = assembly.GetTypes();
                for (int i = 0; i < types.Length; i++)
                {
                    Type type = types[i];
                    if (type.Name.EndsWith(typeName))
                    {
                        return type.AssemblyQualifiedName;
                    }
                }
            }
            string folderPath = Application.dataPath + "/Plugins";
            List<string> list = CSVUtilities.FindFilesInDirectories(folderPath, ".dll", SearchOption.AllDirectories);
            using (List<string>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string dllPath = enumerator.Current;
                    // Assembly.LoadFile loads each plugin DLL into the current domain while it is
                    // searched, and only exported types are considered.
                    Type type = System.Reflection.Assembly.LoadFile(dllPath).GetExportedTypes().FirstOrDefault((Type exportedType) => exportedType.Name.EndsWith(typeName));
                    if (!(type == null))
                    {
                        return type.AssemblyQualifiedName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Walks the rows in key order, comparing column 0 with the marker without regard to case.
        /// Each marker row opens a table. An open table closes at the row before the next marker,
        /// or at a blank column 0, which is itself included in the range. Blank rows outside a
        /// table and rows before the first marker are ignored. For example, rows 0 "#TABLE", 1 "a",
        /// 2 "", 3 "#TABLE", 4 "b" give {0:2, 3:4}. The keys are start rows and the values are
        /// inclusive end rows.
        /// </summary>
        public static Dictionary<int, int> GetStartAndEndIndexesOfTable(string firstRowChars, SortedDictionary<int, SortedDictionary<int, string>> csvDict)
        {
            firstRowChars = firstRowChars.ToUpperInvariant();
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            int tableStart = -1;
            int tableEnd = -1;
            int previousRow = -1;
            if (csvDict.Count == 0)
            {
                throw new InvalidOperationException("csvDict parameter was empty. This cannot be.");
            }
            foreach (int current in csvDict.Keys)
            {
                if (csvDict[current][0].ToUpperInvariant().Contains(firstRowChars))
                {
                    if (tableStart != -1)
                    {
                        tableEnd = previousRow;
                        dictionary.Add(tableStart, tableEnd);
                        tableStart = -1;
                        tableEnd = -1;
                    }
                    tableStart = current;
                }
                else if (string.IsNullOrEmpty(csvDict[current][0]))
                {
                    if (tableStart == -1)
                    {
                        continue;
                    }
                    tableEnd = current;
                    dictionary.Add(tableStart, tableEnd);
                    tableStart = -1;
                    tableEnd = -1;
                }
                previousRow = current;
            }
            // A table still open when the rows run out ends at the last row.
            if (tableStart != -1 && tableEnd == -1)
            {
                dictionary.Add(tableStart, previousRow);
            }
            return dictionary;
        }

        /// <summary>
        /// Only a bare name is accepted; any '/', '\' or '.' is logged and returns an empty string.
        /// The name is searched as "&lt;name&gt;.csv" anywhere under Assets/Rules/Spreadsheets, and
        /// a missing folder gives null.
        /// </summary>
        public static string FindCSV(string csvFileName)
        {
            string result = string.Empty;
            if (csvFileName.Contains("/") || csvFileName.Contains("\\") || csvFileName.Contains("."))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Filename was invalid: '" + csvFileName + "' Invalid chars include: '/ \\ .'", null);
                return result;
            }
            string projectRoot = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("Assets"));
            result = CSVUtilities.FindFileInDirectories(csvFileName, projectRoot + "Assets/Rules/Spreadsheets/", "csv", SearchOption.AllDirectories);
            return result;
        }

        /// <summary>
        /// Copies the row structure and keeps the row keys. Columns are re-keyed 0..n-1 by reading
        /// csvDict[row][i], so each row must have keys 0 to Count-1 or the read throws
        /// KeyNotFoundException. The cell strings themselves are shared.
        /// </summary>
        public static SortedDictionary<int, SortedDictionary<int, string>> CopyCSV(SortedDictionary<int, SortedDictionary<int, string>> csvDict)
        {
            SortedDictionary<int, SortedDictionary<int, string>> sortedDictionary = new SortedDictionary<int, SortedDictionary<int, string>>();
            foreach (int current in csvDict.Keys)
            {
                sortedDictionary.Add(current, new SortedDictionary<int, string>());
                for (int i = 0; i < csvDict[current].Count; i++)
                {
                    sortedDictionary[current].Add(i, csvDict[current][i]);
                }
            }
            return sortedDictionary;
        }

        /// <summary>
        /// Copies rows from startIndex to endIndex inclusive. Negative bounds become 0; a start of
        /// 0 means from the first row and an end of 0 means through the last row. For keys 0..9,
        /// the pair (3,5) copies rows 3, 4 and 5. An endIndex that is not a key copies through to
        /// the end.
        /// </summary>
        public static SortedDictionary<int, SortedDictionary<int, string>> CopyCSV(SortedDictionary<int, SortedDictionary<int, string>> csvDict, int startIndex, int endIndex)
        {
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (endIndex < 0)
            {
                endIndex = 0;
            }
            SortedDictionary<int, SortedDictionary<int, string>> sortedDictionary = new SortedDictionary<int, SortedDictionary<int, string>>();
            foreach (int current in csvDict.Keys)
            {
                if (startIndex == 0 || current >= startIndex)
                {
                    sortedDictionary.Add(current, new SortedDictionary<int, string>());
                    for (int i = 0; i < csvDict[current].Count; i++)
                    {
                        sortedDictionary[current].Add(i, csvDict[current][i]);
                    }
                    if (endIndex != 0 && endIndex == current)
                    {
                        break;
                    }
                }
            }
            return sortedDictionary;
        }
    }
}
