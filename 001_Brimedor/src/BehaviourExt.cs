/*
 * Caches a behaviour's GameObject and Transform: Awake fills both, and a getter used before Awake
 * fills its own field on first use.
 */
using System;
using UnityEngine;

/// <summary>
/// MonoBehaviour with cached GameObject, Transform and RectTransform.
/// </summary>
public class BehaviourExt : MonoBehaviour
{
	[NonSerialized]
	private GameObject cachedGameObject;
	[NonSerialized]
	private Transform cachedTransform;

	public GameObject GameObject
	{
		get { return cachedGameObject ?? (cachedGameObject = gameObject); }
	}

	public Transform Transform
	{
		get { return cachedTransform ?? (cachedTransform = transform); }
	}

	public RectTransform RectTransform
	{
		// Null when the object has a plain Transform rather than a RectTransform.
		get { return Transform as RectTransform; }
	}

	public string Name
	{
		get { return GameObject.name; }
	}

	public virtual void Awake()
	{
		cachedGameObject = gameObject;
		cachedTransform = transform;
	}
}
