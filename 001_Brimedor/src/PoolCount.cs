using System;
using UnityEngine;

/// <summary>
/// How many instances of a prefab the PoolService keeps ready.
/// </summary>
[Serializable]
public class PoolCount
{
	public GameObject Prefab;
	public int Count;
}
