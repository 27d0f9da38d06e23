/*
 * Base loader that parses a raw row/column CSV dictionary into tables and passes each table not on
 * the ignore list to OnCSVExportLoad, which derived loaders override to write the values into
 * rules.
 */
using System.Collections.Generic;

namespace Brimedor.CSV.CSVLoaders
{
    public abstract class CSVGenericLoader:ICSVLoader
    {
		protected CSVGenericLoader()
		{
			    
		}

		/// <summary>
		/// Returns the first Failed result as it is and skips the remaining tables. Otherwise the
		/// result is that of the last table loaded, with every table's dependencies merged in. When
		/// no table is valid, default arguments are returned.
		/// </summary>
		public CSVLoadEventArgs OnCSVLoad(SortedDictionary<int, SortedDictionary<int, string>> csvDict, string csvName)
		{
			var returnArgs = new CSVLoadEventArgs();

			CSVObject obj = new CSVObject(csvName);	        
			var tableDictionary = obj.Parse(csvDict);
			var tableEnumerator = tableDictionary.TableEnumerator();
			while (tableEnumerator.MoveNext())
			{
				var tablePair = tableEnumerator.Current;
				if (!IsValidExportTable(tablePair.Value))
				{
					continue;
				}

				var loadResult = OnCSVExportLoad(tablePair.Value, csvName);
                
				// cancel any later loaders if we reached any failures
				if (loadResult.Result == CSVLoadEventArgs.LoadState.Failed)
				{
				    return loadResult;
				}
                returnArgs.Result = loadResult.Result;
				returnArgs.AddOtherDependenices(loadResult);
			}

			return returnArgs;
		}

		protected virtual bool IsValidExportTable(ICSVTable table)
		{
			foreach (var ignoreTableName in CSVRuleConfig.IgnoreTables)
			{
				// The table name is trimmed and lowercased before the comparison, so an
				// IgnoreTables entry matches only if it is stored in lowercase.
				if (table.Name.Trim().ToLower() == ignoreTableName)
				{
					return false;
				}
			}
			return true;
		}

		protected virtual CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string csvName)
		{ 
			// The base version throws, so every derived loader used through OnCSVLoad has to
			// override it.
			throw new System.NotImplementedException("Derived CSV Loaders must implement this method to handle the response and assign csv values");
		}
    }
}
