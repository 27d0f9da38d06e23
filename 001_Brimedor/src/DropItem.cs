/*
 * On an OnDropItem message, detaches the object and moves it down at 1.5 units per second for
 * Length seconds, about 0.3 units in total. It then destroys the object through the pool service.
 */
using Brimedor;
using System;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;


public class DropItem : PausableCoroutineBehaviour
{
    const float Length = 0.2f;
    const float Distance = 0.3f;

    private void OnDropItem(Unit unit)
    {
        StartPausableCoroutine(Drop());
    }

    private IEnumerator Drop()
    {
        // Unparenting stops the item from following its former parent while it falls.
        Transform.parent = null;

        float time = 0.0f;
        while (time < Length)
        {
            Transform.position += new Vector3(0, -1, 0) * 1.5f * Time.deltaTime;
            time += Time.deltaTime;
            yield return null;
        }

        PoolService.Destroy(GameObject);
    }
}
