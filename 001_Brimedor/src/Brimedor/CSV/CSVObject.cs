/*
 * Turns a sparse grid of CSV cells, keyed by row and then by column, into a tree of named tables.
 * Parse first looks for rows marked !EXPORTTABLE, splits the grid into one block per marker and
 * parses each block into its own child CSVObject; when no marker is found it parses the whole grid
 * directly. Direct parsing walks the rows once with a single enumerator and classifies each row by
 * the marker in its first cell. !TABLE and !GRID rows open tables whose column spans come from
 * where their names sit, !SUBGRID nests tables inside those spans, and !ENDTABLE or !ENDGRID close
 * them. A stack of open tables, the names from the last header row and a Table-or-Grid mode are
 * shared between these steps, so a grid needs its header row, then a column-name row, then data
 * rows.
 */
namespace Brimedor.CSV
{
	using System.Collections.Generic;
	using System.Linq;

	#region Class - CSVObject
	/// <summary>
	/// Thinking about: ICSVObject that wraps an agnostic fundemental (not unity3d) container of objects in a context of input and output wrt a csv object.
	/// </summary>
	public class CSVObject : CSVTable, ICSVObject
	{
		/// <summary>
		/// Row markers. MoveNext matches them by prefix against the upper-cased first cell, so a
		/// row starting "!TableX" is classified as a table header, but TryParseCSVArrayToList then
		/// rejects it with a FormatException because it needs an exact match.
		/// </summary>
		public const string SYNTAX_PREFIX = "!";
		public const string EXPORT_TABLE_SYNTAX = "!EXPORTTABLE";
		public const string TABLE_SYNTAX = "!TABLE";
		public const string ENDTABLE_SYNTAX = "!ENDTABLE";
		public const string GRID_SYNTAX = "!GRID";
		public const string SUBGRID_SYNTAX = "!SUBGRID";
		public const string ENDGRID_SYNTAX = "!ENDGRID";

		/// <summary>
		/// Tables still open while parsing. The first header row pushes this, then each header
		/// pushes only its first new table, so the top's Parent is the table that received that
		/// header's tables; each end marker pops one entry.
		/// </summary>
		private Stack<ICSVTable> _descendants;			//< used during parsing
		/// <summary>
		/// Counts rows consumed by MoveNext, restarting from Start at each TryParseFieldsAndTables
		/// call.
		/// </summary>
		private int _relativePositionInCSV;
		/// <summary>
		/// Set on the parent of a header row to how many tables it held before that row added more,
		/// so grid code starts at this position in TableKeys() and visits only the latest header's
		/// tables.
		/// </summary>
		private int _newTablesStartIndex;

		/// <summary>
		/// Decides how a plain data row is read: Table mode stores key/value rows through ParseRow,
		/// Grid mode fills columns through ParseGridRow; a subgrid row leaves it at Grid.
		/// </summary>
		private CSVParserSyntax _syntaxOfLastTable = CSVParserSyntax.Table;

		//Used during table parsing
		private List<string> _tableNames = new List<string>();
		/// <summary>
		/// Parallel to _tableNames: the column where each name sat on the last !TABLE or !GRID row.
		/// </summary>
		private List<int> _tableIndexes = new List<int>();
		private List<string> _subtableNames = new List<string>();
		/// <summary>
		/// Parallel to _subtableNames, holding the columns from !SUBGRID rows.
		/// </summary>
		private List<int> _subtableIndexes = new List<int>();

		#region Construction
		/// <summary>
		/// Child tables created from header rows receive their column span through start and end;
		/// the stack of open tables starts empty.
		/// </summary>
		public CSVObject(string name = "", int start = 0, int end = 0) : base(name, start, end)
		{
			_descendants = new Stack<ICSVTable>();
		}
		#endregion

		#region Highlevel API

		/// <summary>
		/// Takes a untyped csv array and constructs it into a C# object 
		/// </summary>
		/// <param name="csv"></param>
		public ICSVTable Parse(SortedDictionary<int, SortedDictionary<int, string>> csv)
		{
			// Clear resets the parse state here and then calls the base Clear, so a second Parse
			// starts from an empty stack and empty name lists.
			Clear();
			Start = 0;
			// On the root, End is the number of rows, not a column span as on child tables.
			End = csv.Count;

			// Export markers take precedence; the plain table grammar is only tried when the
			// export pass reports failure.
			bool success = TryParseExportTables(csv);
			if (!success)
			{
				success = TryParseFieldsAndTables(csv);
			}

			if (success)
			{
				return this;
			}

			// Callers get CSVTable.Null instead of null when neither pass succeeds.
			return CSVTable.Null;
		}
		#endregion

		#region CSV Table Construction / Parsing Helpers
		/// <summary>
		/// Registers table under id on this object and sets its Parent to parent, or to this when
		/// none is given. Names must be unique per parent, and a duplicate throws FormatException.
		/// table must be a CSVObject at runtime, or the cast throws InvalidCastException.
		/// </summary>
		private CSVTable AddTable(string id, CSVTable table, ICSVTable parent = null)
		{
			if (!_tables.ContainsKey(id))
			{
				_tables.Add(id, table);
				CSVObject tableAsCSVObject = (CSVObject)table;
				if (parent != null)
				{
					tableAsCSVObject.Parent = parent;
				}
				else
				{
					tableAsCSVObject.Parent = this;
				}
			}
			else
			{
				throw new System.FormatException("Could not add the Table named: '" + id + "' - an identically named table exists on its parent: '" + this.Name + "'.");
			}

			return table;
		}

		protected override void Clear()
		{
			_descendants.Clear();
			_syntaxOfLastTable = CSVParserSyntax.Table;
			_tableNames.Clear();
			_tableIndexes.Clear();
			_subtableNames.Clear();
			_subtableIndexes.Clear();
			base.Clear();
		}

		/// <summary>
		/// Counts the leading non-blank cells of the current row, scanning the whole row or only
		/// the first untilField cells when untilField is positive. Example: cells "a", "b", " ",
		/// "c" give 2, because the third trims to empty.
		/// </summary>
		private int GetRowWidth(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, int untilField = -1)
		{
			int rowWidth = enumerator.Current.Value.Count;
			if (untilField > 0)
			{
				rowWidth = untilField;
			}

			for (int i = 0; i < rowWidth; i++)
			{
				string cell = enumerator.Current.Value[i].Trim();
				if (string.IsNullOrEmpty(cell))
				{
					return i;
				}
			}

			return rowWidth;
		}

		/// <summary>
		/// Looks up a direct child table; on a miss, table is set to CSVTable.Null, not null.
		/// </summary>
		private bool TryGetSubtable(string id, out ICSVTable table)
		{
			if (!_tables.TryGetValue(id, out table))
			{
				table = CSVTable.Null;
				return false;
			}

			return true;
		}

		#region CSV Exports
		/// <summary>
		/// Parses multiple tables in the csv and returns true if Tables are found
		/// </summary>
		/// <param name="csvFile"></param>
		/// <returns></returns>
		private bool TryParseExportTables(SortedDictionary<int, SortedDictionary<int, string>> csvFile)
		{
			// Rows before the first !EXPORTTABLE row are dropped, and the rest is split into one
			// block per marker. Each block is parsed as a standalone CSVObject named after the
			// block and added as a child of this.
			string accompanyingString;
			var dict = RemoveUntilIndexOf(EXPORT_TABLE_SYNTAX, csvFile, out accompanyingString);
			if (dict.IsNullOrEmpty())
			{
				return false;
			}
			var seperateTables = SplitVertical(EXPORT_TABLE_SYNTAX, dict);

			// True as soon as any block exists, even if none of them parses; a block that fails
			// TryParseFieldsAndTables is skipped without a message.
			bool tableIsNotEmpty = seperateTables.Count > 0;
			foreach (var exportIDTableKVP in seperateTables)
			{
				CSVObject exportTable = new CSVObject(exportIDTableKVP.Key);
				if (exportTable.TryParseFieldsAndTables(exportIDTableKVP.Value))
				{
					// When Contains reports no Name entry, the block's name is stored as a
					// one-value Name cell.
					if (!exportTable.Contains("Name"))
					{
						List<string> tableName = new List<string>();
						tableName.Add(exportTable.Name);
						exportTable._cellValues.Add(tableName);
						exportTable._cellKeys.Add("Name");
					}
					// The export table was parsed with its own stack and name lists, so none of
					// its parse state carries over into this object.
					AddTable(exportTable.Name, exportTable, this);
				}
			}

			return tableIsNotEmpty;
		}
		#endregion
		#region CSV Tables
		/// <summary>
		/// Parses a seperated 2d array for Tables and Cells.
		/// </summary>
		/// <param name="csv"></param>
		/// <returns></returns>
		private bool TryParseFieldsAndTables(SortedDictionary<int, SortedDictionary<int, string>> csv)
		{
			// Walks every row once: MoveNext classifies the row by its first cell, the switch
			// dispatches it, and lastRowSyntax tells the next data row whether it directly follows
			// a grid or subgrid header. Parsing stops at the end of the grid or at the first row
			// whose first cell is blank.
			bool success = false;
			// _relativePositionInCSV and Length both count from here; MoveNext increments them
			// once per call, including the final call that finds no row.
			_relativePositionInCSV = this.Start;
			this.Length = 0;
			CSVParserSyntax syntaxOnNextRow = CSVParserSyntax.None;
			CSVParserSyntax lastRowSyntax = CSVParserSyntax.None;
			SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator = csv.GetEnumerator();

			while (MoveNext(ref enumerator, ref syntaxOnNextRow))
			{
				switch (syntaxOnNextRow)
				{
					case CSVParserSyntax.None:
						// Plain rows are key/value pairs in Table mode and grid cells while a
						// !GRID is open.
						if (_syntaxOfLastTable == CSVParserSyntax.Table)
						{
							ParseRow(ref enumerator, lastRowSyntax);
						}
						else
						{
							ParseGridRow(ref enumerator, lastRowSyntax);
						}
						break;
					// continue skips setting success and lastRowSyntax, so a block holding only
					// its !EXPORTTABLE row still counts as a failure.
					case CSVParserSyntax.ExportTable:
						//No need to process this line - it is for the benefit of readability to have it included here.
						continue;
					case CSVParserSyntax.Table:
						ParseTableHeader(ref enumerator, CSVObject.TABLE_SYNTAX);
						_syntaxOfLastTable = CSVParserSyntax.Table;
						break;
					case CSVParserSyntax.EndTable:
						// An end marker must match the open kind; a mismatch logs and ends the
						// whole parse with false, and tables added so far stay in place.
						if (_syntaxOfLastTable != CSVParserSyntax.Table)
						{
							Log.Error("CSV", ErrorCode.Undefined, "Table End did not follow Table", null);
							return false;
						}
						_syntaxOfLastTable = CSVParserSyntax.Table;
						FinaliseParseTable(ref enumerator, CSVObject.ENDTABLE_SYNTAX);
						break;
					case CSVParserSyntax.Grid:
						_syntaxOfLastTable = CSVParserSyntax.Grid;
						ParseTableHeader(ref enumerator, CSVObject.GRID_SYNTAX);
						break;
					// Subgrid rows attach to the tables of the preceding !GRID row and keep Grid
					// mode.
					case CSVParserSyntax.Subgrid:
						ParseSubtableHeader(ref enumerator, CSVObject.SUBGRID_SYNTAX);
						break;
					case CSVParserSyntax.EndGrid:
						if (_syntaxOfLastTable != CSVParserSyntax.Grid && _syntaxOfLastTable != CSVParserSyntax.Subgrid)
						{
							Log.Error("CSV", ErrorCode.Undefined, "Grid End did not follow Grid or Subgrid", null);
							return false;
						}
						// Closing a grid returns to Table mode, so the plain rows that follow are
						// read as key/value rows again.
						_syntaxOfLastTable = CSVParserSyntax.Table;
						FinaliseParseTable(ref enumerator, CSVObject.ENDGRID_SYNTAX);
						break;
					default:
						throw new System.NotImplementedException("There is no parsing support for this syntax: " + syntaxOnNextRow);
				}
				// Any handled marker or data row counts as success.
				success = true;
				lastRowSyntax = syntaxOnNextRow;
			}

			return success;
		}

		private void ParseTableHeader(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, string tableSyntax)
		{
			// A new header discards the names of the previous header and its subgrid, so later
			// subgrid and grid rows refer only to this header.
			_tableNames.Clear();
			_tableIndexes.Clear();
			_subtableNames.Clear();
			_subtableIndexes.Clear();

			TryParseCSVArrayToList(_tableNames, _tableIndexes, tableSyntax, ref enumerator, maxValues: -1, startPos: 1);

			// The first name usually sits right after the marker in column 1, and moving its start
			// to 0 lets that table also own column 0 of later rows. Example: "!GRID, A, , B" gives
			// names A and B at columns 1 and 3, so A spans 0 to 3 and B starts at 3.
			if (_tableIndexes.Count > 0
				&& _tableIndexes[0] == 1)
			{
				_tableIndexes[0] = 0;
			}

			string newTableName = string.Empty;
			int newTableIndexStart = 0;
			int newTableIndexEnd = 0;
			int tableCount = _tableNames.Count;

			bool pushFrontTable = true;
			CSVObject parentTable = this;
			// With a table open, the new tables nest under the top of the stack; otherwise this
			// becomes the bottom entry and their parent.
			if (this._descendants.Count != 0)
			{
				parentTable = (CSVObject)this._descendants.Peek();
			}
			else
			{
				this._descendants.Push(this);
			}

			// Recorded before adding, so grid code can start at the first table this header adds.
			parentTable._newTablesStartIndex = parentTable._tables.Count;

			for (int i = 0; i < tableCount; i++)
			{
				newTableName = _tableNames[i];
				newTableIndexStart = _tableIndexes[i];

				// The last table ends one past the header row's cell count, so its span reaches
				// the row's final column; in the example above the row has four cells and B spans
				// 3 to 5.
				if(i + 1 == tableCount)
				{
					newTableIndexEnd = enumerator.Current.Value.Count + 1;
				}
				else
				{
					newTableIndexEnd = _tableIndexes[i + 1];
				}

				CSVObject newTable = new CSVObject(newTableName, newTableIndexStart, newTableIndexEnd);
				parentTable.AddTable(newTable.Name, newTable, parentTable);

				// Only the first new table goes on the stack. Its Parent is the parent of all of
				// them, which later grid and subgrid rows look up, and key/value rows after a
				// !TABLE header are written into it.
				if (pushFrontTable)
				{
					this._descendants.Push(newTable);
					pushFrontTable = false;
				}
			}
		}

		private void ParseSubtableHeader(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, string subtableSyntax)
		{
			// Column spans follow the same rules as in ParseTableHeader, applied to the !SUBGRID
			// row.
			TryParseCSVArrayToList(_subtableNames, _subtableIndexes, subtableSyntax, ref enumerator, maxValues: -1, startPos: 1);

			if (_subtableIndexes.Count > 0
				&& _subtableIndexes[0] == 1)
			{
				_subtableIndexes[0] = 0;
			}

			string newTableName = string.Empty;
			int newTableIndexStart = 0;
			int newTableIndexEnd = 0;
			int tableCount = _subtableNames.Count;

			for (int i = 0; i < tableCount; i++)
			{
				newTableName = _subtableNames[i];
				newTableIndexStart = _subtableIndexes[i];

				if (i + 1 == tableCount)
				{
					newTableIndexEnd = enumerator.Current.Value.Count + 1;
				}
				else
				{
					newTableIndexEnd = _subtableIndexes[i + 1];
				}

				// Each subtable goes to the first table of the last header row whose span fully
				// contains its own; if none contains it, it is not added. Example: A at 1 and B at
				// 3 on a five-cell grid row give A 0 to 3 and B 3 to 6. Subgrid names x, y and z
				// at columns 1, 3 and 4 on a five-cell row then give x 0 to 3 in A, y 3 to 4 in B
				// and z 4 to 6 in B.
				int tableNamesCount = _tableNames.Count;
				for (int n = 0; n < tableNamesCount; n++)
				{
					// Peek().Parent is the table that received the header's tables, the same place
					// ParseTableHeader added them.
					CSVObject parentTable = (CSVObject)this._descendants.Peek().Parent;

					if (!parentTable._tables.ContainsKey(this._tableNames[n]))
					{
						Log.Error("CSV", ErrorCode.Undefined, "Subtable '" + this._tableNames[n] + "' is not parented to this table:" + parentTable.Name, null);
						continue;
					}

					var middle = (CSVObject)parentTable._tables[this._tableNames[n]];

					if(middle.Start > newTableIndexStart || middle.End < newTableIndexEnd)
					{
						continue;
					}

					CSVObject newTable = new CSVObject(newTableName, newTableIndexStart, newTableIndexEnd);
					middle.AddTable(newTable.Name, newTable, middle);
					break;
				}
			}
		}

		private void FinaliseParseTable(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, string endTableSyntax)
		{
			// Both end markers clear the header names and pop one open table; the pop can remove
			// this from the bottom, and only a pop on an empty stack logs.
			_tableNames.Clear();
			_tableIndexes.Clear();
			_subtableIndexes.Clear();
			_subtableNames.Clear();

			if (this._descendants.Count != 0)
			{
				this._descendants.Pop();
			}
			else
			{
				Log.Error("CSV", ErrorCode.Undefined, "Incorrect number of '" + endTableSyntax + "' - too many. Table stack was empty.", null);
			}
		}
		#endregion //@end - CSV Tables

		#region CSV Grids
		/// <summary>
		/// Parses the grid data into cellColumn names
		/// </summary>
		private void ParseTableGridHeader(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator)
		{
			// The row after a !GRID or !SUBGRID row holds column names. Each table added by that
			// header takes the names inside its span, or, when it has subtables, each subtable
			// takes the names inside its own span, and every name gets an empty value list.
			var parentTable = (CSVObject)this._descendants.Peek().Parent;
			var tableKeys = parentTable.TableKeys();
			for (int i = parentTable._newTablesStartIndex; i < tableKeys.Length; i++)
			{
				var key = tableKeys[i];
				var table = (CSVObject)parentTable._tables[key];

				if(table.TableCount == 0)
				{
					CopyGridNames(table._cellKeys, table._cellValues, ref enumerator, table.Start, table.End);
				}
				else
				{
					var subtablesOfi = table._tables.Values;
					foreach(CSVObject subtable in subtablesOfi)
					{
						CopyGridNames(subtable._cellKeys, subtable._cellValues, ref enumerator, subtable.Start, subtable.End);
					}
				}
			}
		}

		private void CopyGridNames(List<string> cellColumnNames, List<List<string>> cellValues, ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, int startBounds, int endBounds)
		{
			// Scans columns from startBounds up to but not including endBounds and stops at the
			// first blank cell, so a gap ends a table's column list; names and value lists stay
			// paired by position.
			int rowWidth = enumerator.Current.Value.Count;
			for (int i = 0; i < rowWidth; i++)
			{
				if(i< startBounds)
				{
					continue;
				}

				if(i == endBounds)
				{
					break;
				}

				string cell = enumerator.Current.Value[i].Trim();
				if (!string.IsNullOrEmpty(cell))
				{
					cellColumnNames.Add(cell);
					cellValues.Add(new List<string>());
				}
				else
				{
					rowWidth = i;
					break;
				}
			}
		}

		/// <summary>
		/// Parses a row and inserts its values into the table
		/// </summary>
		private void ParseTableGrid(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator)
		{
			if(_tableNames.Count == 0)
			{
				throw new System.FormatException("Could not parse table grid. No table names were found.");
			}

			// Visits the same tables and subtables in the same order as ParseTableGridHeader, so
			// each data row lands in the columns its header row defined.
			var parentTable = (CSVObject)this._descendants.Peek().Parent;
			var tableKeys = parentTable.TableKeys();
			for (int i = parentTable._newTablesStartIndex; i < tableKeys.Length; i++)
			{
				var key = tableKeys[i];
				var table = (CSVObject)parentTable._tables[key];

				if (table.TableCount == 0)
				{
					this.ParseGridRowSegment(table, ref enumerator);
				}
				else
				{
					var subtablesOfi = table._tables.Values;
					foreach (CSVTable subtable in subtablesOfi)
					{
						CSVObject subtableObject = (CSVObject)subtable;
						this.ParseGridRowSegment(subtableObject, ref enumerator);
					}
				}
			}
		}

		private void ParseGridRowSegment(CSVObject table, ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator)
		{
			// Appends one cell to each of the table's column lists, reading from Start onward, and
			// cuts the span at the row's cell count and at the number of columns. Example: a table
			// spanning 3 to 6 with two column names, on a five-cell row, takes cells 3 and 4.
			var tableValues = table._cellValues;
			int tableLen = table.End;
			int valuesIndex = 0;
			var rowLen = enumerator.Current.Value.Count;

			if (tableLen > rowLen)
			{
				tableLen = rowLen;
			}

			// A table with no column names takes nothing from the row.
			if (tableValues.Count == 0)
			{
				return;
			}

			for (int i = table.Start; i < tableLen; i++)
			{
				if(valuesIndex == tableValues.Count)
				{
					break;
				}

				tableValues[valuesIndex].Add(enumerator.Current.Value[i].Trim());
				valuesIndex++;
			}
		}
		#endregion //@end - CSV Grids
		private bool TryParseCSVArrayToList(List<string> values, List<int> indexes, string name, ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, int maxValues = -1, int startPos = 1)
		{
			// Collects every non-blank cell from startPos on as a name along with its column;
			// blanks are skipped rather than ending the scan, so the spacing between names sets
			// the spans. maxValues of -1 means the whole row. name must be upper case because the
			// first cell is upper-cased before the comparison, and a mismatch throws
			// FormatException.
			bool success = false;
			int rowLength = maxValues;
			if (maxValues == -1)
			{
				rowLength = enumerator.Current.Value.Count;
			}

			//Verify that enumerator is currently pointing at the expected syntax definition
			if (enumerator.Current.Value[0].Trim().ToUpperInvariant() != name)
			{
				throw new System.FormatException("Expected '" + name + "' at [" + enumerator.Current.Key + "," + 0 + "], but cell was: " + enumerator.Current.Value[0].Trim());
			}

			for (int i = startPos; i < rowLength; i++)
			{
				string key = enumerator.Current.Value[i].Trim();
				if (!string.IsNullOrEmpty(key))
				{
					values.Add(key);
					indexes.Add(i);
					success = true;
				}
			}

			return success;
		}

		private bool MoveEnumerator(int rows, ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator)
		{
			// Advances rows times and returns false as soon as the enumerator runs out.
			for (int i = 0; i != rows; i++)
			{
				if (!enumerator.MoveNext())
				{
					return false;
				}
			}

			return true;
		}

		private bool MoveNext(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, ref CSVParserSyntax syntaxOnNextRow)
		{
			_relativePositionInCSV += 1;
			this.Length = this.Length + 1;

			if (!enumerator.MoveNext())
			{
				syntaxOnNextRow = CSVObject.CSVParserSyntax.None;
				return false;
			}

			// A blank first cell ends parsing just like the end of the grid, so a table cannot
			// contain rows with an empty key.
			string csvIdentifier = enumerator.Current.Value[0].Trim();
			if (string.IsNullOrEmpty(csvIdentifier))
			{
				syntaxOnNextRow = CSVObject.CSVParserSyntax.None;
				return false;
			}

			// Markers are recognized by prefix, ignoring case; an unknown token starting with ! is
			// treated as a plain data row.
			if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.SYNTAX_PREFIX))
			{
				if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.EXPORT_TABLE_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.ExportTable;
				}
				else if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.TABLE_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.Table;
				}
				else if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.ENDTABLE_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.EndTable;
				}
				else if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.GRID_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.Grid;
				}
				else if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.SUBGRID_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.Subgrid;
				}
				else if (csvIdentifier.ToUpperInvariant().StartsWith(CSVObject.ENDGRID_SYNTAX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.EndGrid;
				}
				else if (!string.IsNullOrEmpty(CSVObject.SYNTAX_PREFIX))
				{
					syntaxOnNextRow = CSVObject.CSVParserSyntax.None;
				}
			}
			else
			{
				syntaxOnNextRow = CSVObject.CSVParserSyntax.None;
			}

			return true;
		}

		private void ParseGridRow(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, CSVParserSyntax lastRowSyntax, int startPos = 0, int endPos = -1)
		{
			// Right after a !GRID or !SUBGRID row the current row is the column-name row; every
			// later row is data.
			if(lastRowSyntax == CSVParserSyntax.Grid || lastRowSyntax == CSVParserSyntax.Subgrid)
			{
				this.ParseTableGridHeader(ref enumerator);
			}
			else
			{
				this.ParseTableGrid(ref enumerator);
			}
		}

		private CSVObject GetParentOrSelf()
		{
			// Returns the innermost open table, or this when nothing is open; ParseRow writes
			// key/value rows there.
			CSVObject rowTable = this;
			if (this._descendants.Count != 0)
			{
				rowTable = (CSVObject)this._descendants.Peek();
			}

			return rowTable;
		}

		private void ParseRow(ref SortedDictionary<int, SortedDictionary<int, string>>.Enumerator enumerator, CSVParserSyntax lastRowSyntax, int startPos = 0, int endPos = -1)
		{
			// Column 0 is the key, and the cells after it up to the first blank are its values;
			// the key is stored even when it has no values. Example: "Speed, 3, , 9" stores Speed
			// with the single value 3.
			CSVObject rowTable = GetParentOrSelf();

			List<string> rowCells = new List<string>();

			int rowLength = enumerator.Current.Value.Count;
			if(endPos != -1)
			{
				rowLength = endPos;
			}

			// Column 0 is never read as a value, so startPos is raised to at least 1.
			if (startPos <= 0)
			{
				startPos = 1;
			}

			// The value list is added before it is filled, and the cells added below appear in the
			// table through that same list.
			rowTable._cellKeys.Add(enumerator.Current.Value[0].Trim());
			rowTable._cellValues.Add(rowCells);

			for (int i = startPos; i < rowLength; i++)
			{
				string cell = enumerator.Current.Value[i].Trim();

				if (string.IsNullOrEmpty(cell))
				{
					return;
				}

				rowCells.Add(cell);
			}
		}
		#endregion

		#region CSV Container Helpers
		/// <summary>
		/// Removes unwanted rows (that are before the desirable rows)
		/// </summary>
		/// <returns></returns>
		public SortedDictionary<int, SortedDictionary<int, string>> RemoveUntilIndexOf(string firstRowChars, SortedDictionary<int, SortedDictionary<int, string>> csvDict, out string accompanyingString)
		{
			// Rows are removed only from newDict, so csvDict is not modified here.
			var newDict = CSVUtilities.CopyCSV(csvDict);
			accompanyingString = string.Empty;
			int indexOfChar = 0;
			int indexOfAccompanyingString = 1;

			// The match is Contains on the upper-cased first cell, so firstRowChars must be upper
			// case and may sit anywhere in the cell; the matching row itself is kept.
			foreach (var csvRowIndexerKeys in csvDict.Keys)
			{
				//Keep the string that comes after the matching cell
				if (csvDict[csvRowIndexerKeys][indexOfChar].ToUpperInvariant().Contains(firstRowChars))
				{
					if (csvDict[csvRowIndexerKeys].Count > 1)
					{
						accompanyingString = csvDict[csvRowIndexerKeys][indexOfAccompanyingString].Trim();
					}

					break;
				}
				//Remove all rows before the matching row.
				else
				{
					newDict.Remove(csvRowIndexerKeys);
				}
			}

			return newDict;
		}

		/// <summary>
		/// Splits the csv into one table per occurrence of the seperator chars
		/// </summary>
		/// <param name="tableSeperatorChars"></param>
		/// <param name="csvDict"></param>
		/// <returns>the tables keyed by their names</returns>
		public Dictionary<string, SortedDictionary<int, SortedDictionary<int, string>>> SplitVertical(string tableSeperatorChars, SortedDictionary<int, SortedDictionary<int, string>> csvDict)
		{
			var tables = new Dictionary<string, SortedDictionary<int, SortedDictionary<int, string>>>();
			// Each pair's Key and Value are passed to CopyCSV as the bounds of one block.
			var indexes = CSVUtilities.GetStartAndEndIndexesOfTable(tableSeperatorChars, csvDict);
			// Without markers, the whole grid is returned as a single block named
			// CSVTable.NULL_IDENTIFIER.
			if (indexes.Count == 0)
			{
				Log.Error("CSV", ErrorCode.Undefined, "No indexes found, attempting to parse the table as normal. Does this table contain the seperater chars: " + tableSeperatorChars, null);
				tables.Add(CSVTable.NULL_IDENTIFIER, csvDict);
				return tables;
			}

			int exportIndex = 0;
			string tableName = string.Empty;
			foreach (KeyValuePair<int, int> indexPair in indexes)
			{
				exportIndex++;

				SortedDictionary<int, SortedDictionary<int, string>> subDict = CSVUtilities.CopyCSV(csvDict, indexPair.Key, indexPair.Value);

				if (subDict == null)
				{
					throw new System.FormatException("Could not copy CSV - csv returned null. CSV is of length: " + csvDict.Count + " between indexes: " + indexPair.Key + " , " + indexPair.Value);
				}

				if (subDict.Count == 0)
				{
					throw new System.FormatException("Could not copy CSV - csv returned empty. CSV is of length: " + csvDict.Count + " between indexes: " + indexPair.Key + " , " + indexPair.Value);
				}

				// A block is named by the cell after its marker; an empty or repeated name is
				// replaced by EXPORT_IDENTIFIER plus the block's 1-based position, so a third
				// block would get that identifier followed by 3.
				tableName = FindTags(subDict, tableSeperatorChars);
				if (tables.ContainsKey(tableName) || string.IsNullOrEmpty(tableName))
				{
					Log.Error("CSV", ErrorCode.Undefined, "Exports had duplicate or invalid name: " + tableName, null);
					tableName = CSVTable.EXPORT_IDENTIFIER + exportIndex;
				}

				tables.Add(tableName, subDict);
			}

			// Guards that each index pair produced exactly one entry.
			if (indexes.Count != tables.Count)
			{
				throw new System.InvalidOperationException("Tables were not split for each index pair. " + indexes.Count + " vs " + tables.Count);
			}

			return tables;
		}

		private string FindTags(SortedDictionary<int, SortedDictionary<int, string>> csv, string tags)
		{
			string content = string.Empty;
			// Scans row keys from the block's first key up to that key plus the row count,
			// inclusive, skipping absent keys. Example: rows keyed 10 to 14 are checked as keys 10
			// to 15.
			int currentPosition = csv.Keys.First();
			int end = csv.Count + currentPosition;
			while (currentPosition <= end)
			{
				// Unlike RemoveUntilIndexOf, this needs the first cell to equal the tag, ignoring
				// case but not surrounding spaces.
				if (!csv.ContainsKey(currentPosition) || csv[currentPosition][0].ToUpperInvariant() != tags.ToUpperInvariant())
				{
					currentPosition++;
					continue;
				}

				//Start tag is found
				if (csv[currentPosition].Count > 1)
				{
					content = csv[currentPosition][1].Trim();
					break;
				}

				// A tag row with no second cell is passed over and the search continues.
				currentPosition++;
			}

			// An empty result is logged but still returned, and SplitVertical then falls back to a
			// generated name.
			if (string.IsNullOrEmpty(content))
			{
				Log.Error("CSV", ErrorCode.Undefined, "Did not find chars adjacent to '" + tags + "' in csv: \n" + CSVUtilities.CSVDictToString(csv), null);
			}

			return content;
		}

		/// <summary>
		/// Calls to this are compiled only when DEBUG_CSV_IN_EDITOR is defined, and the body is
		/// empty.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG_CSV_IN_EDITOR")]
		static void LocalLog(string message)
		{
		}
		#endregion

		#region CSV Object Extensions
		/// <summary>
		/// None marks a data row, including one whose first cell starts with ! but names no known
		/// marker.
		/// </summary>
		private enum CSVParserSyntax
		{
			None,
			ExportTable,
			Table,
			EndTable,
			Grid,
			Subgrid,
			EndGrid
		}
		#endregion
	}

	#endregion



}
