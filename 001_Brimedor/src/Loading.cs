using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using Brimedor;
using UnityEngine;

/// <summary>
/// The start, on the startup scripts: logs the player in, downloads the asset bundles the login
/// requires and loads the rules again, and, once the save game has loaded, opens the village.
/// Keeps the bundles by name. RuleLoader reads rules from the "rules" bundle when present; a
/// bundle that fails to download is logged and left out, so its rules come from Resources.
/// </summary>
public class Loading : MonoBehaviour
{
	public static bool IsLoading { get; private set; }

	public static readonly Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();

	public void Awake()
	{
		IsLoading = true;
	}

	public IEnumerator Start()
	{
		Debug.Log("Loading: logging in at " + RestTools.BaseUrl);
		yield return StartCoroutine(LoginServer.Instance.LoginPlayer());
		if (!LoginServer.LoggedIn)
			yield break;
		foreach (string bundleName in LoginServer.RequiredAssetBundles)
		{
			yield return StartCoroutine(AssetBundleService.Instance.Download(bundleName, (success, bytes) =>
			{
				if (!success)
				{
					Log.Error("AssetBundle", ErrorCode.IO, "Unable to download asset bundle " + bundleName + " from " + AzureWebServiceClient.GetAzureResourceFolderUrl());
					return;
				}
				AssetBundles[bundleName] = AssetBundle.LoadFromMemory(bytes);
				Debug.Log("Loading: asset bundle " + bundleName + " downloaded from " + AzureWebServiceClient.GetAzureResourceFolderUrl());
			}));
		}
		Rules.LoadAllRules();
		Debug.Log("Loading: rules loaded again, with the asset bundles [" + string.Join(", ", AssetBundles.Keys) + "]");
		while (!GameProgress.IsLoaded)
			yield return null;
		Debug.Log("Loading: logged in as " + LoginServer.PlayerName + ", entering the village");
		yield return SceneService.LoadVillage(this);
		IsLoading = false;
		Debug.Log("Loading: village entered");
	}
}
