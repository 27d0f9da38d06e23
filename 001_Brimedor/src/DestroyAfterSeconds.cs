/*
 * Passes its GameObject to PoolService.Destroy once an inspector-set delay, two seconds by
 * default, has passed after Start.
 */
using System.Collections;
using Brimedor;
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour
{
    [SerializeField]
    private float seconds = 2f;

    public IEnumerator Start()
    {
        yield return new WaitForSeconds(seconds);
        PoolService.Destroy(gameObject);
    }
}
