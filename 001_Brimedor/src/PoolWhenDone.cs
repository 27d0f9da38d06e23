/*
 * Returns its own game object to the pool under Prefab when OnDone is called; whoever spawns the
 * object must set Prefab.
 */
using UnityEngine;

public class PoolWhenDone : MonoBehaviour
{
    [System.NonSerialized]
    private Object prefab;

    public Object Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }
    
    public void OnDone()
    {
        PoolService.Put(Prefab, gameObject);
    }
}
