/*
 * Singleton component whose Start is empty; it has no state or behaviour.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Daily : Singleton<Daily>
{
    [UsedImplicitly]
    void Start()
    {
        
    }
}
