using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Returns this object to the pool under Prefab the given seconds after it is enabled.
/// </summary>
public class PoolAfterSeconds : MonoBehaviour
{
	[SerializeField]
	private float seconds = 1f;

	[NonSerialized]
	private Object prefab;

	public Object Prefab
	{
		get { return prefab; }
		set { prefab = value; }
	}

	private void OnEnable()
	{
		StartCoroutine(PoolLater());
	}

	private IEnumerator PoolLater()
	{
		yield return new WaitForSeconds(seconds);
		PoolService.Put(Prefab, gameObject);
	}
}
