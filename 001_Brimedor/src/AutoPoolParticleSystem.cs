using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays its particle systems when enabled and returns itself to the pool under Prefab once
/// none is alive.
/// </summary>
public class AutoPoolParticleSystem : MonoBehaviour
{
	[NonSerialized]
	private Object prefab;
	[NonSerialized]
	private ParticleSystem[] systems;

	public Object Prefab
	{
		get { return prefab; }
		set { prefab = value; }
	}

	private void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].Play();
		}
	}

	private void LateUpdate()
	{
		for (int i = 0; i < systems.Length; i++)
		{
			if (systems[i].IsAlive())
			{
				return;
			}
		}
		PoolService.Put(Prefab, gameObject);
	}
}
