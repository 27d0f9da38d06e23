/*
 * Abstract descriptor with a prefab reference, a prefab name and a subclass-defined directory.
 */
using UnityEngine;

[System.Serializable]
public abstract class PrefabDesc : Desc
{
    public GameObject Prefab;
    public string PrefabName;    
    
    public abstract string PrefabDir { get; }    
}
