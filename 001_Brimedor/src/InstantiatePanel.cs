/*
 * On enable, copies the pool service's per-name instantiation counts into a list sorted by count
 * ascending, then destroys every child under grid.
 */
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using UnityEngine;

public class InstantiatePanel : MonoBehaviour {
	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private Transform grid;
    
	// Use this for initialization
	public void OnEnable() {
        List<KeyValuePair<string, int>> stats = PoolService.InstantiateCount.ToList();
        stats.Sort(SortByValue);
        TransformHelper.DestroyChildren(grid);
    }

    int SortByValue(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
    {
        return x.Value.CompareTo(y.Value);
    }
}
