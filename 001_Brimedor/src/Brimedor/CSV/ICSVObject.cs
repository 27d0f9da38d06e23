/*
 * Turns sorted, integer-keyed nested CSV cell strings into a navigable ICSVTable.
 */
using System.Collections.Generic;

namespace Brimedor.CSV
{
	public interface ICSVObject
	{
		ICSVTable Parse(SortedDictionary<int, SortedDictionary<int, string>> csv);
	}
}
