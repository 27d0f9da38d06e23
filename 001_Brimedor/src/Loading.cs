using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset bundles loaded at start, by name. RuleLoader reads rules from the "rules" bundle when
/// present; with none loaded, rules come from Resources.
/// </summary>
public static class Loading
{
	public static bool IsLoading { get; set; }

	public static readonly Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();
}
