/*
 * Hands its game object to PoolService.Destroy when OnDone is called.
 */
using UnityEngine;

public class DestroyOnDone : MonoBehaviour {

    private void OnDone() {
        PoolService.Destroy(gameObject);
    }
}
