/*
 * Typed lookups in a string-keyed object dictionary, yielding null, false or 0 for a missing key.
 */
using System.Collections.Generic;

public class HashtableUtil
{
	private HashtableUtil()
	{
	}

	public static string GetString(Dictionary<string, object> ht, string key)
	{
		object ret;
		return ht.TryGetValue(key, out ret) ? ret.ToString() : null;
	}


	public static bool GetBool(Dictionary<string, object> ht, string key)
	{
		object ret;
		return ht.TryGetValue(key, out ret) && (bool)ret;
	}


	public static int GetInt(Dictionary<string, object> ht, string key)
	{
		object ret;
		// The value is unboxed as double and then truncated, so 3.9 gives 3; an int stored
		// directly would throw InvalidCastException.
		return ht.TryGetValue(key, out ret) ? (int)(double)ret : 0;
	}


	public static Dictionary<string, object> GetDict(Dictionary<string, object> ht, string key)
	{
		object ret;
		return ht.TryGetValue(key, out ret) ? ret as Dictionary<string, object> : null;
	}
}
