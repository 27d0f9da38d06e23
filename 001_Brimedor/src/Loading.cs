using System.Collections;
using System.Collections.Generic;
using Brimedor;
using UnityEngine;

/// <summary>
/// The start, on the startup scripts: logs the player in and, once the save game has loaded,
/// opens the village. Also keeps the asset bundles loaded at start, by name. RuleLoader reads
/// rules from the "rules" bundle when present; with none loaded, rules come from Resources.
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
		while (!GameProgress.IsLoaded)
			yield return null;
		Debug.Log("Loading: logged in as " + LoginServer.PlayerName + ", entering the village");
		yield return SceneService.LoadVillage(this);
		IsLoading = false;
		Debug.Log("Loading: village entered");
	}
}
