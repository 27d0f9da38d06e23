/*
 * On each enable, rebuilds a grid with one row per PoolService.DestroyCount entry, formatted as
 * "key (count)" and ordered by count, smallest first.
 */
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using UnityEngine;
using UnityEngine.UI;

public class DestroyPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private Transform grid;

    public void OnEnable()
    {
        var list = PoolService.DestroyCount.ToList();
        list.Sort(SortByValue);

        // Existing rows are removed first so that enabling the panel again does not duplicate
        // them.
        grid.DestroyChildren();
        foreach (var pair in list)
        {
            GameObject go = grid.InstantiateChild(prefab);            
            var text = go.GetComponentInChildren<Text>();
            text.text = pair.Key + " (" + pair.Value + ")";
        }


    }

    private int SortByValue(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
    {
        return x.Value.CompareTo(y.Value);
    }
}
