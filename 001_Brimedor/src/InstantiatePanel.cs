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
		// The counts are sorted in ascending order of value, but the sorted list is not used; grid
		// is emptied of its children.
		SortedDictionary<string, int> counts = PoolService.InstantiateCount;
        List<KeyValuePair<string, int>> stats = counts.ToList();
        stats.Sort(SortByValue);
        TransformHelper.DestroyChildren(grid);
    }

    int SortByValue(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
    {
        return x.Value.CompareTo(y.Value);
    }
}
