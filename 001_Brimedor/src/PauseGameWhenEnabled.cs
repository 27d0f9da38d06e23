/*
 * Raises the shared Pause counter while this object is enabled and lowers it when disabled, so
 * each enable is matched by one decrement; nothing happens when there is no Pause instance.
 */
using JetBrains.Annotations;

using Brimedor;

using UnityEngine;

public class PauseGameWhenEnabled : MonoBehaviour
{
    [UsedImplicitly]
    void OnEnable()
    {
        if (PausableSingleton<Pause>.HasInstance())
        {
            PausableSingleton<Pause>.Instance.PauseCount++;
        }
    }

    [UsedImplicitly]
    void OnDisable()
    {
        if (PausableSingleton<Pause>.HasInstance())
        {
            PausableSingleton<Pause>.Instance.PauseCount--;
        }
    }
}
