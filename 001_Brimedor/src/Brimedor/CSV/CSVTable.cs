/*
 * Holds a named CSV table as two index-aligned lists (column keys and their value columns) plus a
 * dictionary of named child tables, and reads typed values out of it. Every lookup by id first
 * goes through IsRoutingToChild. That method either walks a dotted path such as A.B.x through
 * child tables, or, for a bare key missing from this table, searches the descendants depth-first;
 * the remaining key is then resolved on the table the route ends at. Value converts one cell by
 * the requested type, Values returns a whole column or a comma-split cell, and ValuesAs ORs a
 * column into an enum bitmask. Most lookup and parse failures are logged and return 0, false,
 * string.Empty, an empty list or the shared Null table instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Brimedor.CSV {

  /// <summary>
  /// A CSV 'Table' which is an immutable collection of ordered data from a CSV file
  /// </summary>
  public class CSVTable : ICSVTable {
    public static readonly string EXPORT_IDENTIFIER = "Export";
    /// <summary>
    /// Reserved name of the Null table. IsNullTable compares against it, and IsNullEntry treats a
    /// cell holding this text like an empty cell.
    /// </summary>
    public static readonly string NULL_IDENTIFIER = "NULL";

    /// <summary>
    /// Shared sentinel returned for missing tables. It is constructed while the static fields
    /// initialize, when Null is still null, which is what lets the Name setter accept the reserved
    /// name for this one instance.
    /// </summary>
    public static readonly ICSVTable Null
        = new CSVTable(
            NULL_IDENTIFIER, 0, 0);

    /// <summary>
    /// _cellKeys[i] names the column whose cells are _cellValues[i]. Every getter finds its column
    /// by the key's position in _cellKeys, so the two lists must stay aligned.
    /// </summary>
    protected List<string> _cellKeys = null;
    protected List<List<string>> _cellValues = null;
    /// <summary>
    /// Child tables keyed by name; AddTable refuses a second child with the same name.
    /// </summary>
    protected Dictionary<string, ICSVTable> _tables = null;
    private int _start = 0;
    private int _end = 0;
    private int _length = 0;
    private string _name;
    private ICSVTable _parent = null;
    /// <summary>
    /// Cache filled on the first read of Root and not reset anywhere in this class.
    /// </summary>
    private ICSVTable _root = null;

    /// <summary>
    /// Name is assigned before Start and End, and an empty name is replaced by a generated TABLE_
    /// name in the setter. Length is not set here and stays 0.
    /// </summary>
    public CSVTable(string name = "", int start = 0, int end = 0) {
      _tables = new Dictionary<string, ICSVTable>();
      _cellKeys = new List<string>();
      _cellValues = new List<List<string>>();
      Name = name;
      Start = start;
      End = end;
    }

    /// <summary>
    /// Incremented by each Name assignment that gets past the reserved-name check, whether or not a
    /// generated name is used, so generated suffixes can skip numbers.
    /// </summary>
    private static int _internalUIDCounter = 0;

    public static bool IsNullEntry(string entry) {
      return string.IsNullOrEmpty(entry) || entry == NULL_IDENTIFIER;
    }

    /// <summary>
    /// Compares by name rather than by reference to Null.
    /// </summary>
    public bool IsNullTable {
      get {
        return Name == NULL_IDENTIFIER;
      }
    }

    public int Start {
      /// <summary>
      /// Read only start of the CSV document if loaded from file, 
      /// or 0 if from array.
      /// </summary>
      get {
        return _start;
      }
      protected set {
        _start = value;
      }
    }

    public int End {
      /// <summary>
      /// Read only end of the CSV document if loaded from file, 
      /// or the count of the array if loaded from array.
      /// </summary>
      get {
        return _end;
      }
      protected set {
        _end = value;
      }
    }

    public int Length {
      /// <summary>
      /// Read only count of the amount of 'lines' | 'rows' in the document.
      /// 
      /// If loaded from an array, this is the count of the array, or number
      /// of table lines loaded from a file.
      /// </summary>
      get {
        return _length;
      }
      protected set {
        _length = value;
      }
    }

    public int TableCount {
      get {
        return _tables.Count;
      }
    }

    public ICSVTable Parent {
      get {
        return _parent;
      }
      protected set {
        _parent = value;
      }
    }

    /// <summary>
    /// Walks Parent links upward until it reaches the table with no parent and caches that table in
    /// _root. A table without a parent is its own root. Because of the cache, re-parenting a table
    /// after its first Root read is not reflected here.
    /// </summary>
    public ICSVTable Root {
      get {
        if (_root != null) {
          return _root;
        } else {
          var currentTable = Parent;
          if (currentTable == null) {
            _root = this;
            return _root;
          } else {
            if (currentTable.Parent == null) {
              _root = currentTable;
              return _root;
            }
            // Climbs until reaching a table whose Parent is null, matching the branch above that
            // returns the direct parent when that parent has no parent.
            while (currentTable.Parent != null) {
              currentTable = currentTable.Parent;
            }
            _root = currentTable;
            return currentTable;
          }
        }
      }
    }

    public string Name {
      /// <summary>
      /// The name of the CSV table as defined in the BEGIN BEGIN-END lines
      /// 
      /// If Table is created from an array, the Name will be required to be
      /// passed into the constructor.
      /// </summary>
      get {
        return _name;
      }

      // The Null != null test is false only while the static Null is being built, so only that
      // construction may take NULL_IDENTIFIER. Afterwards the reserved name is refused and _name
      // keeps its previous value, which is null for a freshly constructed table.
      private set {
        if (Null != null) {
          if (value == NULL_IDENTIFIER) {
            Log.Error("CSV", ErrorCode.Other, "Could not name table as '" + NULL_IDENTIFIER + "'. This is reserved for the Null Table object.");
            return;
          }
        }
        _internalUIDCounter++;
        // A caller-supplied TABLE_ prefix is kept but reported, because generated names use the
        // same prefix and the two could collide.
        if (value.StartsWith("TABLE_")) {
          Log.Error("CSV", ErrorCode.Other, "Table name contains an internal qualifier 'TABLE_'. This may cause a naming collision: " + value);
          _name = value;
          return;
        }
        // The generated suffix is the counter after this assignment's increment; for example, if
        // the counter was 4, an empty name becomes TABLE_5.
        if (string.IsNullOrEmpty(value)) {
          _name = "TABLE_" + _internalUIDCounter;
          return;
        }
        _name = value;
      }
    }

    public ICSVTable Table(string id) {
      string newId;
      CSVTable immediateParent;

      // Route to Child
      // ---------------------
      if (IsRoutingToChild(id, out immediateParent, out newId)) {
        // A bare id that was matched as a value key in a descendant comes back unchanged, so
        // recursing with it would route again forever; the Null table is returned instead.
        if (id == newId) {
          Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Stack overflow with name: " + Name + " in table " + id + " as it is routing to child :" + newId);
          return Null;
        }
        // The last segment is resolved on immediateParent, the table the route ends at.
        return immediateParent.Table(newId);
      }

      // No Subtable
      // --------------------
      ICSVTable table = null;
      // On a miss, TryGetSubtable has already set table to Null, and the log message lists this
      // table's column keys.
      if (!TryGetSubtable(id, out table)) {
        Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Subtable did not exist with name: "
            + "'" + id + "' on table: " + "'" + Name
            + "'. Returning NULL TABLE object. Subtables: " + string.Join(", ", Keys()));
        return Null;
      }

      // Direct Access
      // ----------------------------
      return table;
    }

    /// <summary>
    /// Registers a child under id and sets its Parent to the given parent or, by default, this
    /// table. A duplicate id throws FormatException and leaves the existing child in place.
    /// </summary>
    private CSVTable AddTable(string id, CSVTable table, ICSVTable parent = null) {
      if (!_tables.ContainsKey(id)) {
        _tables.Add(id, table);
        if (parent != null) {
          table.Parent = parent;
        } else {
          table.Parent = this;
        }
      } else {
        throw new FormatException("Could not add the Table named: '" + id + "' - an identically named table exists on its parent: '" + Name + "'.");
      }
      return table;
    }

    /// <summary>
    /// Enumerates the live dictionary, so adding or removing children during enumeration makes the
    /// enumerator throw.
    /// </summary>
    public IEnumerator<KeyValuePair<string, ICSVTable>> TableEnumerator() {
      return _tables.GetEnumerator();
    }

    /// <summary>
    /// Returns a new array of column keys; changing it does not affect the table.
    /// </summary>
    public string[] Keys() {
      return _cellKeys.ToArray();
    }

    public string[] TableKeys() {
      return new List<string>(_tables.Keys).ToArray();
    }

    /// <summary>
    /// Returns the index of the given value in the column with the given id, or -1
    /// </summary>
    public int IndexOfValue<Model>(string id, Model value) {
      // Each step calls Value, which repeats the routing and the conversion. A failed conversion
      // yields the type's default, so searching for 0 can match an unparsable cell. value must not
      // be null, since Equals is called on it.
      for (int i = 0, count = ValueCount(id); i < count; i++) {
        if (value.Equals(Value<Model>(id, i))) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Routes first, then picks a converter by the exact type of Model. An enum comes back as a
    /// boxed int, and ICSVTable delegates to Table. Any other type throws, and this throw is not
    /// caught here.
    /// </summary>
    public Model Value<Model>(string id, int index = 0) {
      string newId;
      CSVTable immediateParent;

      // Route to child, if necessary
      if (IsRoutingToChild(id, out immediateParent, out newId)) {
        return immediateParent.Value<Model>(newId, index);
      }

      var type = typeof(Model);

      // Single Conversions
      // -------------------------
      if (type == typeof(System.Single)) { return (Model)(object)GetCSVFloat(id, index); }

      if (type == typeof(int)) { return (Model)(object)GetCSVInteger(id, index); }

      if (type == typeof(string)) { return (Model)(object)GetCSVString(id, index); }

      // GetCSVEnum returns an int, and the boxed int unboxes to Model only when the enum's
      // underlying type is int.
      if (type.IsEnum) { return (Model)(object)GetCSVEnum(type, id, index); }

      if (type == typeof(bool)) { return (Model)(object)GetCSVBool(id, index); }

      if (type == typeof(ICSVTable)) {
        return (Model)(object)Table(id);
      }

      throw new Exception("Model was not a supported type. Could not parse CSV");
    }

    /// <summary>
    /// Number of cells in the key's column; for example, a column holding a, b and c gives 3. An
    /// unknown key gives 0, so loops bounded by this count simply do not run.
    /// </summary>
    public int ValueCount(string id) {
      string newId;
      CSVTable immediateParent;
      // Route to child, if necessary
      if (IsRoutingToChild(id, out immediateParent, out newId)) {
        return immediateParent.ValueCount(newId);
      }

      int index = _cellKeys.IndexOf(id);

      if (index == -1 || _cellValues == null || _cellValues.Count <= index || _cellValues[index] == null) {
        // A bad key is logged with the table's path and yields 0.
        Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Bad ID? CSV Key '" + id + "' does not exist in '" + (Parent != null ? Parent.Name + "." : string.Empty) + Name + "'. "
            + "This csv contains values of: " + string.Join(", ", Keys())
            + ", Children are: " + string.Join(", ", TableKeys()));
        return 0;
      }
      return _cellValues[index].Count;
    }

    /// <summary>
    /// Reads the whole column as strings (index -1) and, for an enum type, ORs every entry into one
    /// int; for example, entries whose flag values are 1 and 4 produce 5. An empty column returns 0
    /// before the type is checked, and any non-enum type throws NotSupportedException.
    /// </summary>
    public object ValuesAs(string id, Type type) {
      List<string> values = Values<string>(id, -1);
      if (values.Count > 0) {
        if (type.IsEnum) {
          int value = TryParseEnumBitmask(type, values);
          // -1 is the failure value returned by TryParseEnumBitmask.
          if (value != -1) {
            return value;
          } else {
            string error = "Model values could not be concatenated. Type was: " + type.ToString();
            Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, error);
            throw new InvalidCastException(error);
          }
        } else {
          string error = "Could not concatenate type of: '" + type.ToString() + "'";
          Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, error);
          throw new NotSupportedException(error);
        }
      }
      return 0;
    }

    /// <summary>
    /// Parses the values in the cell columns to a list.
    /// When a single array index is requested, a comma-separated cell is split
    /// into separate entries of the list.
    /// </summary>
    /// <param name="indexOfArray">
    /// Defaults to -1, which will read through the end of the key column and accept any value.
    /// </param>
    public List<Model> Values<Model>(string id, int indexOfArray = -1) {
      string newId;
      CSVTable immediateParent;

      // Route to child, if necessary
      if (IsRoutingToChild(id, out immediateParent, out newId)) {
        return immediateParent.Values<Model>(newId, indexOfArray);
      }

      // An unknown key yields an empty list. Index -1 converts every cell, a valid index converts
      // that one cell split on commas, and any other index is logged and yields an empty list.
      var keyToIndex = _cellKeys.IndexOf(id);

      if (keyToIndex == -1 || _cellValues == null || _cellValues.Count <= keyToIndex || _cellValues[keyToIndex] == null) {
        Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Key '" + id + "' does not exist on '"
            + (Parent != null ? Parent.Name + "." : string.Empty) + Name + "." + id
            + "' Values in: " + string.Join(", ", Keys())
            + ", Children are: " + string.Join(", ", TableKeys()));
        return new List<Model>();
      }

      // Entire Array Access
      if (indexOfArray == -1) {
        return GetArrayFromValues<Model>(id, keyToIndex);
      }

      // Subarray Splitting at index
      else if (indexOfArray >= 0 && indexOfArray < _cellValues[keyToIndex].Count) {
        return GetArrayFromCell<Model>(id, keyToIndex, indexOfArray);
      } else {
        // Access out of range.
        Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Key '" + id + "' does not contain a value at array index: "
            + indexOfArray + ". Value count is: " + _cellValues[keyToIndex].Count);
        return new List<Model>();
      }
    }

    /// <summary>
    /// Converts each cell through Value. The first exception discards everything converted so far,
    /// so the caller gets an empty list rather than a partial one. The per-type converters catch
    /// their own parse failures, so an unsupported Model type is the usual cause of an exception
    /// reaching this point.
    /// </summary>
    private List<Model> GetArrayFromValues<Model>(string id, int keyToIndex) {
      List<Model> list = new List<Model>();
      var count = _cellValues[keyToIndex].Count;
      for (int i = 0; i < count; i++) {
        try {
          list.Add(Value<Model>(id, i));
        } catch (Exception e) {
          Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Failed to convert values to list with key: "
              + id + " at the entry: " + i + " ---- "
              + e.Message);
          return new List<Model>();
        }
      }
      return list;
    }

    /// <summary>
    /// A cell without a comma is converted through Value like a single read. Otherwise each
    /// comma-separated piece is trimmed and parsed directly; for example, the text 1, 2 ,3 read as
    /// int gives [1, 2, 3]. Here floats use the current culture and bools accept only true/false,
    /// unlike the single-cell converters, and one bad piece clears the whole list.
    /// </summary>
    private List<Model> GetArrayFromCell<Model>(string id, int keyToIndex, int indexOfArray) {
      List<Model> arrayToReturn = new List<Model>();
      try {
        if (!_cellValues[keyToIndex][indexOfArray].Contains(",")) {
          arrayToReturn.Add(Value<Model>(id, indexOfArray));
        } else {
          var split = _cellValues[keyToIndex][indexOfArray].Split(',');
          for (int i = 0; i < split.Length; i++) {
            Type type = typeof(Model);
            if (type == typeof(float)) { arrayToReturn.Add((Model)(object)float.Parse(split[i].Trim())); } else
            if (type == typeof(int)) { arrayToReturn.Add((Model)(object)int.Parse(split[i].Trim())); } else
            if (type == typeof(string)) { arrayToReturn.Add((Model)(object)split[i].Trim()); } else
            if (type.IsEnum) { arrayToReturn.Add((Model)(object)(int)Enum.Parse(type, split[i].Trim())); } else
            if (type == typeof(bool)) { arrayToReturn.Add((Model)(object)bool.Parse(split[i].Trim())); } else
              throw new Exception("Model was not a supported type. Could not parse CSV to type: " + type.ToString() + ". Value was: "
                  + split[i].Trim() + "'");
          }
        }
      } catch (Exception e) {
        Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Failed to convert values in cell array to list with key: "
            + id + " at the entry: " + indexOfArray + " ---- "
            + e.Message + "\n\n" + e.StackTrace);
        arrayToReturn.Clear();
      }
      return arrayToReturn;
    }

    /// <summary>
    /// Clears children depth-first before dropping them, then empties both column lists. Each child
    /// must be a CSVTable for the cast to succeed. Name, Start, End and Length are left as they
    /// are.
    /// </summary>
    protected virtual void Clear() {
      foreach (string k in _tables.Keys) {
        ((CSVTable)_tables[k]).Clear();
      }
      _tables.Clear();
      _cellKeys.Clear();
      _cellValues.Clear();
    }

    public bool Contains(string key) {
      return _cellKeys.Contains(key);
    }

    public bool ContainsTable(string key) {
      return _tables.ContainsKey(key);
    }

    /// <summary>
    /// On a miss, table is set to the Null sentinel, so callers never receive null.
    /// </summary>
    private bool TryGetSubtable(string id, out ICSVTable table) {
      if (_tables.TryGetValue(id, out table) == false) {
        table = CSVTable.Null;
        return false;
      } else {
        return true;
      }
    }

    /// <summary>
    /// An empty list, or a first entry that is empty, yields 0 without parsing. Otherwise the
    /// result of CSVUtilities.TryParseEnum for each entry is ORed in, and any exception yields -1.
    /// </summary>
    private static int TryParseEnumBitmask(Type enumType, List<string> bitmaskValues) {
      var enumValue = 0;
      if (bitmaskValues.Count > 0 && !string.IsNullOrEmpty(bitmaskValues[0])) {
        try {
          if (bitmaskValues.Count == 0) {
            return 0;
          }
          foreach (string enumString in bitmaskValues) {
            enumValue |= CSVUtilities.TryParseEnum(enumType, enumString);
          }
        } catch (Exception e) {
          Log.Error("CSV", ErrorCode.Other, "Failed to parse EnumMask " + enumType + "': " + e.Message);
          return -1;
        }
      }
      return enumValue;
    }

    /// <summary>
    /// Index -1 or an unknown column is logged and yields 0. An index past the end of the column
    /// throws inside the try and is reported as a format failure, which also yields 0.
    /// </summary>
    private float GetCSVFloat(string cellName, int cellIndex) {
      int column = _cellKeys.IndexOf(cellName);
      if (column != -1 && cellIndex != -1) {
        try {
          if (_cellValues.Count == 0) {
            return 0f;
          }
          var value = CSVUtilities.CleanCSVFormat(_cellValues[column][cellIndex]);
          // Parsed with the invariant culture, as CleanCSVFormat writes it, so the decimal
          // separator is always '.'.
          return Single.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        } catch {
          Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '" + Name + "' in '"
              + Root.Name + "': " + cellName + " string to float at ["
              + cellIndex + "," + column + "] but failed - Unexpected Format for Float");
          return 0;
        }
      } else {
        Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse csv table '"
            + Name + "' in '" + Root.Name + "': " + cellName + " string to float at row: "
            + cellIndex + ", but field column did not exist: " + string.Join(string.Empty, Keys()));
        return 0;
      }
    }

    private bool GetCSVBool(string cellName, int cellIndex) {
      int column = _cellKeys.IndexOf(cellName);
      if (column != -1 && cellIndex != -1) {
        try {
          if (_cellValues.Count == 0) {
            return false;
          }
          int interpretAsInt;
          // Integer text is tried first: 0 gives false and any other integer, such as 2 or -1,
          // gives true. Otherwise Boolean.Parse accepts true or false in any letter case.
          if (int.TryParse(_cellValues[column][cellIndex], out interpretAsInt)) {
            return Convert.ToBoolean(interpretAsInt);
          } else {
            return Boolean.Parse(_cellValues[column][cellIndex]);
          }
        } catch {
          Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '" + Name + "' in '"
              + Root.Name + "': cell value was '" + cellName + "' string to boolean at ["
              + cellIndex + "," + column + "] but failed - Unexpected Format for Bool");
          return false;
        }
      } else {
        Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '"
            + Name + "' in '" + Root.Name + "': cell value was '" + cellName + "' string to bool at row: "
            + cellIndex + ", but field column did not exist: " + string.Join(string.Empty, Keys()));
        return false;
      }
    }

    private string GetCSVString(string cellName, int cellIndex) {
      int column = _cellKeys.IndexOf(cellName);
      if (column != -1 && cellIndex != -1) {
        try {
          // Missing or empty cells both become string.Empty, so callers cannot tell them apart.
          // The text NULL is returned as is; IsNullEntry is the check for it.
          if (_cellValues.Count > 0 && _cellValues[column].Count > 0 && !string.IsNullOrEmpty(_cellValues[column][cellIndex])) {
            return _cellValues[column][cellIndex];
          } else {
            return string.Empty;
          }
        } catch {
          Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to copy but failed in csv table '"
              + Name + "' in '" + Root.Name + "': cell value was '"
              + cellName + "' string, Col: " + column + ", Index: " + cellIndex + ", values: " + _cellValues.Count
              + ", cols: " + _cellValues[column].Count);
          return string.Empty;
        }
      } else {
        Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to copy in csv table '" + Name
            + "' in '" + Root.Name + "': cell value was '" + cellName + "' string to string at row: " + cellIndex
            + ", but field column did not exist in '" + (Parent != null ? Parent.Name + "." : string.Empty) + Name + "'. This csv contains values of: " + string.Join(", ", Keys())
            + ", Children are: " + string.Join(", ", TableKeys()));
        return string.Empty;
      }
    }

    private int GetCSVInteger(string cellName, int cellIndex) {
      int column = _cellKeys.IndexOf(cellName);
      if (column != -1 && cellIndex != -1) {
        try {
          if (_cellValues.Count == 0 && _cellValues[column].Count == 0) {
            return 0;
          }
          // Int32.Parse rejects decimal text such as 1.5, which lands in the catch and returns 0.
          return Int32.Parse(_cellValues[column][cellIndex]);
        } catch {
          Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse csv table '" + Name + "' in '"
              + Root.Name + "': cell value was '" + cellName + "' string to int at ["
              + cellIndex + "," + column + "] but failed - Unexpected Format for Int32");
          return 0;
        }
      } else {
        Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '" + Name
            + "' in '" + Root.Name + "': cell value was '" + cellName + "' string to int at row: " + cellIndex
            + ", but field column did not exist in '" + (Parent != null ? Parent.Name + "." : string.Empty) + Name + "'. This csv contains values of: " + string.Join(", ", Keys())
            + ", Children are: " + string.Join(", ", TableKeys()));
        return 0;
      }
    }

    private int GetCSVEnum(Type enumType, string cellName, int cellIndex) {
      int column = _cellKeys.IndexOf(cellName);
      if (column != -1 && cellIndex != -1) {
        try {
          if (_cellValues.Count == 0 && _cellValues[column].Count == 0) {
            return 0;
          }
          // Enum.Parse here is case-sensitive and also accepts numeric text and comma-joined
          // names. An unknown name returns 0, which may itself be a valid member.
          return (int)Enum.Parse(enumType, _cellValues[column][cellIndex]);
        } catch {
          Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '" + Name + "' in '"
              + Root.Name + "': cell value was '" + cellName + "' string to enum: " + enumType.Name + " at ["
              + cellIndex + "," + column + "] but failed - Unexpected Format for Enum: '" + enumType.ToString()
              + "', Valid Values are : " + string.Join(string.Empty, System.Enum.GetNames(enumType)));
          return 0;
        }
      } else {
        Log.ErrorOnce("CSV", GetCSVErrorId(cellName), ErrorCode.Other, "Tried to parse in csv table '" + Name
            + "' in '" + Root.Name + "': cell value was '" + cellName + "'" + cellName + " string to enum at row: " + cellIndex
            + ", but field column did not exist in '" + (Parent != null ? Parent.Name + "." : string.Empty) + Name + "'. This csv contains values of: " + string.Join(", ", Keys())
            + ", Children are: " + string.Join(", ", TableKeys()));
        return 0;
      }
    }

    /// <summary>
    /// statID starts as the untrimmed id and changes only for a dotted path, where it becomes the
    /// last segment. A bare id routes only when it is absent from this table's keys but present as
    /// a key in some descendant. For a dotted path, each segment except the last is resolved with
    /// Table: A.B.x moves to child A, then to A's child B, and statID becomes x.
    /// </summary>
    private bool IsRoutingToChild(string id, out CSVTable immediateParent, out string statID) {
      immediateParent = null;
      statID = id;
      id = id.Trim();
      if (string.IsNullOrEmpty(id)) {
        return false;
      }

      // Two Types: Normal graph walk: A.B.C
      //    or: Search the children: MetaData
      if (!id.Contains(".")) {
        // immediateParent is set here to the descendant that holds the key, and the id is left
        // unchanged.
        if (IsFoundInChildren(id, out immediateParent)) {
          return true;
        }
        return false;
      } else {
        // Normal Graph Walk
        string[] splitIDs = id.Split('.');
        int splitCount = splitIDs.Length;
        int count = splitCount - 1;
        CSVTable currentTable = this;

        for (int i = 0; i < count; i++) {
          // An empty segment, as in A..x or .x, stops routing and the lookup falls back to this
          // table.
          if (string.IsNullOrEmpty(splitIDs[i])) {
            Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Invalid CSV Path with bad 'dot' seperator chars '.'");
            return false;
          }
          if (ContainsTable(splitIDs[0]) == false) {
            Log.ErrorOnce("CSV", GetCSVErrorId(id), ErrorCode.Other, "Route incorrect: table '" + splitIDs[i] + "' does not exist in route: '"
                + id + "' in " + Name);
            return false;
          }
          currentTable = (CSVTable)currentTable.Table(splitIDs[i]);
        }

        statID = splitIDs[splitCount - 1];

        immediateParent = currentTable; // save the immediate parent of the route.

        return true;
      }
    }

    /// <summary>
    /// Keys of this table take precedence over those of descendants. Children are searched in
    /// dictionary enumeration order, and the first match ends the search, so when two children
    /// share a key the enumeration order decides which one is used.
    /// </summary>
    private bool IsFoundInChildren(string id, out CSVTable immediateParent) {
      immediateParent = null;
      var index = _cellKeys.IndexOf(id);
      if (index != -1) {
        return false; // This means we do immediate match lookups before the child lookups
      }

      foreach (string key in _tables.Keys) {
        if (FindParentOfValue(id, (CSVTable)_tables[key], out immediateParent)) { // downward traversal check
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Depth-first search that checks a table's own keys before any of its children. Example: for
    /// id x held by B, the child of A, A's keys are checked first, then B's, and B is returned.
    /// </summary>
    private bool FindParentOfValue(string id, CSVTable parent, out CSVTable immediateParent) {
      immediateParent = null;
      var newIndex = parent._cellKeys.IndexOf(id);
      if (newIndex != -1) {
        immediateParent = parent;
        return true;
      } else {
        foreach (string key in parent._tables.Keys) {
          if (FindParentOfValue(id, (CSVTable)parent._tables[key], out immediateParent)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Builds Root.Name, a dot, Name, then id in brackets, for example Config.Units[speed]. This
    /// string is the key passed to Log.ErrorOnce for each report about that id. Reading Root here
    /// also fills its cache.
    /// </summary>
    private string GetCSVErrorId(string id) {
      StringBuilder builder = new StringBuilder(Root.Name);
      builder.Append(".")
          .Append(Name)
          .Append("[")
          .Append(id)
          .Append("]");
      return builder.ToString();
    }
  }
}
