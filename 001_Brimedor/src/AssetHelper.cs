using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled entities, the scene's group objects, and a unit's idle animation state.
/// </summary>
public static class AssetHelper
{
	private static readonly Dictionary<string, Transform> groups = new Dictionary<string, Transform>();

	/// <summary>
	/// A pooled instance of the entity's prefab under parent, at position in X and Y.
	/// </summary>
	public static GameObject GetFromPool(EntityDesc desc, Vector2 position, Transform parent)
	{
		GameObject instance = PoolService.Get(desc.Prefab, parent);
		if (instance != null)
		{
			instance.transform.SetXY(position);
		}
		return instance;
	}

	/// <summary>
	/// A root object of that name that groups spawned objects; it is created when missing.
	/// </summary>
	public static Transform GetGroup(string name)
	{
		Transform group;
		if (!groups.TryGetValue(name, out group) || group == null)
		{
			group = new GameObject(name).transform;
			groups[name] = group;
		}
		return group;
	}

	/// <summary>
	/// The state of the idle clip of the object's PausableAnimation, or null.
	/// </summary>
	public static AnimationState GetIdleState(GameObject gameObject)
	{
		var animation = gameObject.GetComponentInChildren<PausableAnimation>();
		if (animation == null || animation.Idle == null || animation.Animation == null)
		{
			return null;
		}
		return animation.Animation[animation.Idle.name];
	}
}
