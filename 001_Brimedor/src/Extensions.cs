using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Brimedor;
using Interoperability;

using TrollsModel;
using TrollsModel.Rules;

using UnityEngine;

using Random = UnityEngine.Random;
using System.Text;
using System.Collections;

public static class Extensions
{
    /// <summary>
    /// Appends digits most significant first: 407 gives 4, 0, 7. Negative values add a single
    /// remainder.
    /// </summary>
    public static void FindDigits(this int value, List<int> ints)
    {
        if (value >= 10)
        {
            FindDigits(value / 10, ints);
        }
        ints.Add(value % 10);
    }

	public static string ToString(this IDictionary source, string separator)
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}

		// An empty dictionary returns "{}" early, because the closing brace replaces the last
		// comma.
		if (source.Count == 0)
		{
			return "{}";
		}

		var sb = new StringBuilder("{");

		foreach (DictionaryEntry entry in source)
		{
			sb.Append(entry.Key).Append(separator);

			var dictionary = entry.Value as IDictionary;

			if (dictionary != null)
			{
				sb.Append(ToString(dictionary, separator));
			}
			else
			{
				sb.Append(entry.Value);
			}
			sb.Append(',');
		}

		sb[sb.Length - 1] = '}';
		return sb.ToString();
	}
    /// <summary>
    /// Fisher-Yates shuffle; Random.Range with int arguments excludes the upper bound, so k is in
    /// [0, n].
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
