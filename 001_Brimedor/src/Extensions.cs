/*
 * Stateless extension helpers; the class holds no fields, so each method stands alone.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Brimedor;

using TrollsModel;
using TrollsModel.Rules;

using UnityEngine;

using Random = UnityEngine.Random;
using System.Text;
using System.Collections;

public static class Extensions
{
    /// <summary>
    /// Recurses on value / 10 before adding value % 10, so digits are appended most significant
    /// first: 407 appends 4, 0, 7.
    /// </summary>
    public static void FindDigits(this int value, List<int> ints)
    {
        if (value >= 10)
        {
            FindDigits(value / 10, ints);
        }
        ints.Add(value % 10);
    }

	/// <summary>
	/// Formats entries as {key&lt;separator&gt;value,...}, recursing into values that are
	/// themselves IDictionary; an empty dictionary gives "{}" and a null one throws.
	/// </summary>
	public static string ToString(this IDictionary source, string separator)
	{
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}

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

		// The trailing comma after the last entry becomes the closing brace: with separator ":"
		// the text "{a:1,b:2," ends as "{a:1,b:2}".
		sb[sb.Length - 1] = '}';
		return sb.ToString();
	}
    /// <summary>
    /// Fisher–Yates shuffle in place: n walks down from the end and each slot swaps with a random
    /// index from 0 to n inclusive, hence n + 1 as Range's exclusive int bound.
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

	/// <summary>
	/// Clamps x and y into the rect.
	/// </summary>
	public static Vector2 Clamp(this Vector2 vector, Rect rect)
	{
		return new Vector2(Mathf.Clamp(vector.x, rect.xMin, rect.xMax), Mathf.Clamp(vector.y, rect.yMin, rect.yMax));
	}

	/// <summary>
	/// Matches one unit of the side in the grid cell.
	/// </summary>
	public static SquareUnitMatcher CreateGridMatcher(this Vector2 grid, UnitSide side, TargetingSelectionType selection)
	{
		return Matchers.CreateGridMatcher(grid, side, selection, null, null);
	}

	/// <summary>
	/// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
	/// </summary>
	public static Color FromHex(this string hex)
	{
		// Example "#FF800080": the '#' is stripped, and eight characters give alpha 0x80, so the
		// result is Color32(255, 128, 0, 128); six characters give alpha 255.
		hex = hex.TrimStart('#');
		byte alpha = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
		return new Color32(Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16), Convert.ToByte(hex.Substring(4, 2), 16), alpha);
	}

	/// <summary>
	/// The colour as NGUI writes it: "RRGGBB".
	/// </summary>
	public static string ToNGUIHex(this Color color)
	{
		Color32 color32 = color;
		return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			gameObject.transform.GetChild(i).gameObject.SetLayerRecursively(layer);
		}
	}
}
