using System;
using System.Collections.Generic;
using Brimedor.Campaign;
using Brimedor.Village;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reuses instances: each prefab has a pool of inactive instances kept under this object. Rules
/// name their prefab, which the PrefabCache loads. Instantiate and Destroy count per name.
/// </summary>
public class PoolService : Singleton<PoolService>
{
	public static readonly SortedDictionary<string, int> InstantiateCount = new SortedDictionary<string, int>();
	public static readonly SortedDictionary<string, int> DestroyCount = new SortedDictionary<string, int>();

	[SerializeField]
	private List<PoolCount> preSpawned = new List<PoolCount>();

	[NonSerialized]
	private int preSpawnedIndex;

	private readonly Dictionary<Object, List<GameObject>> pools = new Dictionary<Object, List<GameObject>>();
	private readonly Dictionary<GameObject, Object> campaignPrefabs = new Dictionary<GameObject, Object>();

	/// <summary>
	/// Set to fill the pool of CurrentPreSpawned up to its Count on the next frame; the entry
	/// after it becomes current.
	/// </summary>
	public bool LoadNext { get; set; }

	public PoolCount CurrentPreSpawned
	{
		get { return preSpawned.Count > 0 ? preSpawned[preSpawnedIndex] : null; }
	}

	private void Update()
	{
		if (!LoadNext || preSpawned.Count == 0)
		{
			return;
		}
		LoadNext = false;
		PoolCount current = CurrentPreSpawned;
		for (int i = Pool(current.Prefab).Count; i < current.Count; i++)
		{
			Put(current.Prefab, (GameObject)Instantiate(current.Prefab));
		}
		preSpawnedIndex = (preSpawnedIndex + 1) % preSpawned.Count;
	}

	private List<GameObject> Pool(Object prefab)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}
		return pool;
	}

	private static GameObject LoadPrefab(string prefabName)
	{
		return string.IsNullOrEmpty(prefabName) ? null : PrefabCache.Instance.GetPrefab(prefabName);
	}

	/// <summary>
	/// A pooled instance of the prefab, or a new one, under parent with the prefab's local
	/// transform; null for a null prefab.
	/// </summary>
	public static GameObject Get(GameObject prefab, Transform parent)
	{
		return prefab == null ? null : Get(prefab, parent, prefab.transform.localPosition, prefab.transform.localRotation, prefab.transform.localScale);
	}

	public static GameObject Get(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		if (prefab == null)
		{
			return null;
		}
		List<GameObject> pool = Instance.Pool(prefab);
		GameObject instance = null;
		while (instance == null && pool.Count > 0)
		{
			instance = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		if (instance == null)
		{
			Count(InstantiateCount, prefab);
			instance = Object.Instantiate(prefab, parent, false);
		}
		else
		{
			instance.transform.SetParent(parent, false);
		}
		Transform transform = instance.transform;
		transform.localPosition = localPosition;
		transform.localRotation = localRotation;
		transform.localScale = localScale;
		instance.SetActive(true);
		return instance;
	}

	public static T Get<T>(GameObject prefab, Transform parent = null) where T : Component
	{
		GameObject instance = Get(prefab, parent);
		return instance != null ? instance.GetComponent<T>() : null;
	}

	public static T Get<T>(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale) where T : Component
	{
		GameObject instance = Get(prefab, parent, localPosition, localRotation, localScale);
		return instance != null ? instance.GetComponent<T>() : null;
	}

	/// <summary>
	/// The settings of the rule's prefab; null when the prefab is missing.
	/// </summary>
	public static UnitSettings Get(UnitRule rule, Transform parent = null, Vector3 localPosition = default(Vector3))
	{
		GameObject prefab = LoadPrefab(rule.Prefab);
		return prefab == null ? null : Get<UnitSettings>(prefab, parent, localPosition, prefab.transform.localRotation, prefab.transform.localScale);
	}

	/// <summary>
	/// With resetTransform the settings sit at the parent's origin, unrotated and unscaled;
	/// otherwise they keep the prefab's local transform.
	/// </summary>
	public static VillageEntitySettings Get(VillageEntityRule rule, Transform parent, bool resetTransform = false)
	{
		GameObject prefab = LoadPrefab(rule.Prefab);
		return resetTransform
			? Get<VillageEntitySettings>(prefab, parent, Vector3.zero, Quaternion.identity, Vector3.one)
			: Get<VillageEntitySettings>(prefab, parent);
	}

	/// <summary>
	/// The settings from the prefab named as the campaign.
	/// </summary>
	public static CampaignSettings Get(CampaignRule rule, Transform parent)
	{
		GameObject prefab = LoadPrefab(rule.Name);
		var settings = Get<CampaignSettings>(prefab, parent);
		if (settings != null)
		{
			Instance.campaignPrefabs[settings.gameObject] = prefab;
		}
		return settings;
	}

	/// <summary>
	/// Plays a pooled instance of the effect prefab, at localPosition under parent.
	/// </summary>
	public static BaseVisualEffect GetVisualEffect(GameObject prefab, Transform parent = null, Vector3 localPosition = default(Vector3))
	{
		if (prefab == null)
		{
			return null;
		}
		var effect = Get<BaseVisualEffect>(prefab, parent, localPosition, prefab.transform.localRotation, prefab.transform.localScale);
		effect.Prefab = prefab;
		effect.Create();
		return effect;
	}

	/// <summary>
	/// Deactivates the instance and keeps it for the prefab; without a prefab it is destroyed.
	/// </summary>
	public static void Put(Object prefab, GameObject instance)
	{
		if (instance == null)
		{
			return;
		}
		if (prefab == null)
		{
			Destroy(instance);
			return;
		}
		instance.SetActive(false);
		instance.transform.SetParent(Instance.Transform, false);
		Instance.Pool(prefab).Add(instance);
	}

	public static void Put(UnitRule rule, UnitSettings settings)
	{
		Put(LoadPrefab(rule.Prefab), settings != null ? settings.gameObject : null);
	}

	public static void Put(VillageEntityRule rule, VillageEntitySettings settings)
	{
		Put(LoadPrefab(rule.Prefab), settings != null ? settings.gameObject : null);
	}

	public static void Put(CampaignSettings settings)
	{
		if (settings != null)
		{
			Object prefab;
			Instance.campaignPrefabs.TryGetValue(settings.gameObject, out prefab);
			Instance.campaignPrefabs.Remove(settings.gameObject);
			Put(prefab, settings.gameObject);
		}
	}

	public static void PutVisual(BaseVisualEffect effect)
	{
		Put(effect.Prefab, effect.GameObject);
	}

	public static void PutAndClear(Object prefab, List<GameObject> instances)
	{
		foreach (GameObject instance in instances)
		{
			Put(prefab, instance);
		}
		instances.Clear();
	}

	public static void PutAndClear<T>(Object prefab, List<T> instances) where T : Component
	{
		foreach (T instance in instances)
		{
			Put(prefab, instance != null ? instance.gameObject : null);
		}
		instances.Clear();
	}

	public static new Object Instantiate(Object original)
	{
		Count(InstantiateCount, original);
		return Object.Instantiate(original);
	}

	public static new Object Instantiate(Object original, Vector3 position, Quaternion rotation)
	{
		Count(InstantiateCount, original);
		return Object.Instantiate(original, position, rotation);
	}

	public static new void Destroy(Object obj)
	{
		Destroy(obj, 0f);
	}

	public static new void Destroy(Object obj, float delay)
	{
		if (obj != null)
		{
			Count(DestroyCount, obj);
			Object.Destroy(obj, delay);
		}
	}

	private static void Count(SortedDictionary<string, int> counts, Object obj)
	{
		counts[obj.name] = counts.TryGetValue(obj.name) + 1;
	}
}
