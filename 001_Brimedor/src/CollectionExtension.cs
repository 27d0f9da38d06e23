using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lookups and searches on lists, arrays and dictionaries.
/// </summary>
public static class CollectionExtension
{
	/// <summary>
	/// The value under key, or the type's default when there is none.
	/// </summary>
	public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
	{
		return TryGetValue(source, key, default(TValue));
	}

	public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
	{
		TValue value;
		return source.TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary>
	/// True only when the key holds a value of type T.
	/// </summary>
	public static bool TryGetValue<T>(this IDictionary<string, object> source, string key, out T value)
	{
		object found;
		if (source.TryGetValue(key, out found) && found is T)
		{
			value = (T)found;
			return true;
		}
		value = default(T);
		return false;
	}

	public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue value)
	{
		source[key] = value;
	}

	public static T FindFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		foreach (T item in source)
		{
			if (predicate(item))
			{
				return item;
			}
		}
		return default(T);
	}

	/// <summary>
	/// The value of the first matching pair, or the type's default.
	/// </summary>
	public static TValue FindFirstOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, Func<KeyValuePair<TKey, TValue>, bool> predicate)
	{
		foreach (KeyValuePair<TKey, TValue> pair in source)
		{
			if (predicate(pair))
			{
				return pair.Value;
			}
		}
		return default(TValue);
	}

	public static bool FindAny<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return source.Any(predicate);
	}

	/// <summary>
	/// Clears result, then adds every match of source.
	/// </summary>
	public static void FindAll<T>(this List<T> source, List<T> result, Predicate<T> match)
	{
		result.Clear();
		foreach (T item in source)
		{
			if (match(item))
			{
				result.Add(item);
			}
		}
	}

	/// <summary>
	/// 0 for an empty source.
	/// </summary>
	public static int FindMax<T>(this IEnumerable<T> source, Func<T, int> selector)
	{
		return source.Select(selector).DefaultIfEmpty().Max();
	}

	public static float FindMax(this IEnumerable<float> source)
	{
		return source.DefaultIfEmpty().Max();
	}

	public static int FindSum<T>(this IEnumerable<T> source, Func<T, int> selector)
	{
		return source.Sum(selector);
	}

	public static int FindSum(this IEnumerable<int> source)
	{
		return source.Sum();
	}

	public static int CountAll<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return source.Count(predicate);
	}

	public static List<TResult> CreateList<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
	{
		return source.Select(selector).ToList();
	}

	public static bool IsNullOrEmpty<T>(this ICollection<T> source)
	{
		return source == null || source.Count == 0;
	}

	/// <summary>
	/// A random element drawn with UnityEngine.Random, or the type's default for an empty list.
	/// </summary>
	public static T Random<T>(this IList<T> source)
	{
		return source.Count == 0 ? default(T) : source[UnityEngine.Random.Range(0, source.Count)];
	}
}
