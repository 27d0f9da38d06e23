/*
 * Receives a named CSV as sorted, integer-keyed nested cell strings and returns load event data.
 */
using System.Collections.Generic;

namespace Brimedor.CSV.CSVLoaders
{
	public interface ICSVLoader
	{
		CSVLoadEventArgs OnCSVLoad(SortedDictionary<int, SortedDictionary<int, string>> csvDict, string csvName);
	}
}
