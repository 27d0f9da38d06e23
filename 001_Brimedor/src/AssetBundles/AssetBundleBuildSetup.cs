/*
 * Holds the asset bundle build settings as a ScriptableObject that is loaded from Resources. Reset
 * supplies editor defaults, and the loaded asset is kept in a static cache that is filled on first
 * use.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleBuildSetup : ScriptableObject
	{
		private const string BuildSetupResource = "AssetBundles/AssetBundleBuildSetup";

		[SerializeField]
		public bool DisableAssetBundlesInEditor;

		[SerializeField]
		public string TargetBranchName;

		[SerializeField]
		public bool AutomaticBranching;

		[SerializeField]
		public bool LocalBundleData;

		[SerializeField]
		public bool LiveServerBundleData;

		[SerializeField]
		public bool NeverGoingToGiveUp;

		private static AssetBundleBuildSetup cache;

		/// <summary>
		/// Editor defaults turn on local bundle data, automatic branching and NeverGoingToGiveUp,
		/// and turn off live server data and disabling bundles in the editor.
		/// </summary>
		public void Reset()
		{
			LocalBundleData = true;
			AutomaticBranching = true;
			NeverGoingToGiveUp = true;
			LiveServerBundleData = false;
			DisableAssetBundlesInEditor = false;
		}

		/// <summary>
		/// Loads the asset on the first call and reuses it afterwards. If the resource is missing,
		/// the result is null and the next call tries the load again.
		/// </summary>
		public static AssetBundleBuildSetup Load()
		{
			if (cache == null)
			{
				cache = (AssetBundleBuildSetup)Resources.Load(BuildSetupResource);
				if (cache != null)
				{
					return cache;
				}
			}
			return cache;
		}
	}
}
