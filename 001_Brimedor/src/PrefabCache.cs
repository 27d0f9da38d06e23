/*
 * Caches prefabs from Resources under Prefabs/, loaded either at once by GetPrefab or through a
 * coroutine. The loadingPrefabs list stops a second async load of a name from starting while one
 * is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrefabCache : ServiceSingleton<PrefabCache> {
	private const string Dir = "Prefabs/";

	private Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
	private List<string> loadingPrefabs = new List<string>();

	public void ClearAll() {
		cache.Clear();
		Resources.UnloadUnusedAssets();
	}

	public GameObject GetPrefab(string prefabName) {
		GameObject prefab = null;

		if (!cache.TryGetValue(prefabName, out prefab)) {
			prefab = (GameObject) Resources.Load(Dir + prefabName);

			// A failed load caches null as well, so later calls return null without retrying.
			cache.Add(prefabName, prefab);
		}

		return prefab;
	}

	public IEnumerator LoadPrefabAsyncIntoCache(string prefabName) {
		if (!cache.ContainsKey(prefabName) && !loadingPrefabs.Contains(prefabName)) {
			loadingPrefabs.Add(prefabName);
			ResourceRequest request = Resources.LoadAsync(Dir + prefabName);
			yield return request;
			loadingPrefabs.Remove(prefabName);

			// Checked again because GetPrefab may have added the name while the request was
			// running.
			if (!cache.ContainsKey(prefabName)) {
				cache.Add(prefabName, request.asset as GameObject);
			}
		}
	}
}
