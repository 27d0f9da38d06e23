/*
 * Plays a visual effect's particle systems for a set time after a delay, then stops them and
 * either returns the object to the pool or destroys it. The whole sequence runs in one coroutine
 * started by Create.
 */
using System.Collections;
using UnityEngine;

public class TimedVisualEffect : BaseVisualEffect
{
    [SerializeField]
    private float delay;
    [SerializeField]
    private float duration;

    public override void Create()
    {
        base.Create();
        // Unity will not start a coroutine on an inactive object, so activation comes first.
        gameObject.SetActive(true);

        StartCoroutine(WaitDuration());
    }

    private IEnumerator WaitDuration()
    {
        yield return new WaitForSeconds(delay);

        for(int i = 0; i < particleSystems.Length; i++)
        {
            // Rewinds each system to time zero with restart, so a reused pooled effect starts
            // fresh.
            particleSystems[i].Simulate(0, false, true);
            particleSystems[i].Play(false);
        }    

        yield return new WaitForSeconds(duration);

        for(int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Clear();
            particleSystems[i].Stop(false);
        }    

        if (Pooled)
        {
            if (prefab == null)
                Log.ErrorNullRef("VisualEffect", "prefab in " + this, this);
            else
            {
                PoolService.PutVisual(this);
                gameObject.SetActive(false);
            }
        }
        else
            Object.Destroy(gameObject);
    }
}
