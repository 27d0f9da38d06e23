/*
 * Read-only view of a parsed CSV section: a named range given by Start, End and Length, holding
 * keyed values and nested sub-tables. It links upward through Parent and Root and returns single
 * values or lists by key as the requested type.
 */
using System;
using System.Collections.Generic;

namespace Brimedor.CSV
{
	public interface ICSVTable
	{
		bool IsNullTable { get; }

		string Name { get; }

		int Start { get; }

		int End { get; }

		int Length { get; }

		int TableCount { get; }

		ICSVTable Parent { get; }

		ICSVTable Root { get; }

		ICSVTable Table(string id);

		IEnumerator<KeyValuePair<string, ICSVTable>> TableEnumerator();

		string[] Keys();

		string[] TableKeys();

		int IndexOfValue<Model>(string id, Model value);

		int ValueCount(string id);

		Model Value<Model>(string id, int index = 0);

		List<Model> Values<Model>(string id, int indexOfArray = -1);

		object ValuesAs(string id, Type type);

		bool Contains(string key);

		bool ContainsTable(string key);
	}
}
