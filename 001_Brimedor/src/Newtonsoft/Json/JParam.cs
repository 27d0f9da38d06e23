/*
 * Describes one parameter tied to a path in a JSON file. The constructor records its name, paths
 * and file, then decides whether the path picks one array entry, stands for every entry through
 * empty brackets, or neither. It also resolves a type named inside letter-led brackets. Callers
 * check ContainsMultipleEntries and ContainsInternalType, then use GetEntryForIndex to get one
 * concrete path per index. ToJsonWithCSVValue turns a CSV name and value into a one-property JSON
 * text.
 */
using System;
using Newtonsoft.Json.Linq;
using Brimedor.CSV;
using Brimedor;
namespace Newtonsoft.Json
{
    public class JParam
    {
        /// <summary>
        /// Holds -1 when no empty-bracket position is kept. Otherwise it is the index of '[' in
        /// AbsolutePath, which GetEntryForIndex inserts after.
        /// </summary>
        private int _openingArrayBracketIndex;

        public JParam(string name, string absolutePath, string relativePath, string parentPath, string jsonFilename)
        {
            Name = name;
            AbsolutePath = absolutePath;
            RelativePath = relativePath;
            ParentPath = parentPath;
            File = jsonFilename;
            _openingArrayBracketIndex = -1;
            // A numeric index such as "a[2]" marks a single entry. Empty brackets "a[]" keep the
            // bracket position so GetEntryForIndex can insert a number there.
            ArrayIndexValue = CSVUtilities.GetIndexer(absolutePath, ref _openingArrayBracketIndex, false);
            if (ArrayIndexValue >= 0)
            {
                // A concrete index wins, so the kept bracket position is cleared and a path like
                // "a[2]" reports a single entry.
                _openingArrayBracketIndex = -1;
            }
            // Brackets starting with a letter, for example "Mask[Flags]", name a type whose lookup
            // sets InternalType.
            if (Name.Contains("[") && !Name.Contains("[]"))
            {
                int bracketIndex = Name.IndexOf("[");
                // A character must follow '[' and be a letter, so digit indices such as "a[1]" or
                // a trailing "a[" skip the type lookup.
                if (Name.Length > bracketIndex + 1 && char.IsLetter(Name[bracketIndex + 1]) && !GetBitmaskValues(Name))
                {
                    Log.Error("CSV", ErrorCode.InvalidValue, "Failed to parse bitmask type inside of square brackets: " + Name, null);
                }
            }
        }

        public string Name
        {
            get;
            private set;
        }

        public string AbsolutePath
        {
            get;
            private set;
        }

        public string RelativePath
        {
            get;
            private set;
        }

        public string ParentPath
        {
            get;
            private set;
        }

        public string File
        {
            get;
            private set;
        }

        public Type InternalType
        {
            get;
            private set;
        }

        public int ArrayIndexValue
        {
            get;
            private set;
        }

        private bool GetBitmaskValues(string value)
        {
            string typeName;
            if (!CSVUtilities.GetIndexedString(value, out typeName))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Could not get bitmask value: " + value, null);
                return false;
            }
            string typeNameFromAll = CSVUtilities.GetTypeNameFromAll(typeName);
            if (string.IsNullOrEmpty(typeNameFromAll))
            {
                Log.Error("CSV", ErrorCode.InvalidValue, "Could not find type '" + typeName + "' in any assembly, including dlls from the root Plugins folder.", null);
                return false;
            }
            // Type.GetType returns null for a name it cannot load, which leaves
            // ContainsInternalType false even though this method reports success.
            this.InternalType = Type.GetType(typeNameFromAll);
            return true;
        }

        public bool ContainsMultipleEntries()
        {
            // True only when empty brackets were found and no numeric index replaced them.
            return this._openingArrayBracketIndex != -1;
        }

        public bool ContainsInternalType()
        {
            return this.InternalType != null;
        }

        public string GetEntryForIndex(int index)
        {
            if (!this.ContainsMultipleEntries())
            {
                // Without an empty-bracket position, every index maps to the same unchanged path.
                return this.AbsolutePath;
            }
            // Inserts right after '[', for example "items[].x" with 2 gives "items[2].x".
            return this.AbsolutePath.Insert(this._openingArrayBracketIndex + 1, index.ToString());
        }

        /// <summary>
        /// Only the text after the last '.' becomes the key, so "stats.hp" with "10" gives { "hp ":
        /// 10 } and "name" with "Bob" gives { "name ": "Bob" }. False is returned only for a name
        /// ending in '.'.
        /// </summary>
        private bool ToJsonWithCSVValue(out string json, ICSVTable csv, string csvParamName, string csvParamValue)
        {
            json = string.Empty;
            if (csvParamName.Contains("."))
            {
                int lastDotIndex = csvParamName.LastIndexOf(".");
                int nameStart = lastDotIndex + 1;
                if (nameStart >= csvParamName.Length)
                {
                    Log.Error("CSV", ErrorCode.InvalidValue, "Param Route cannot end with a '.' char: " + csvParamName, null);
                    return false;
                }
                csvParamName = csvParamName.Substring(nameStart);
            }
            // Values that start with a digit are left unquoted as numbers. An empty value throws.
            // The key is written with a space before its closing quote.
            if (!char.IsNumber(csvParamValue[0]))
            {
                csvParamValue = "\"" + csvParamValue + "\"";
            }
            json = "{ \"" + csvParamName + " \": " + csvParamValue + " }";
            return true;
        }
    }
}
