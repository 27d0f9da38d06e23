/*
 * Plays a particle effect that loops until Stop is called. After a serialized delay it clears and
 * stops every particle system, then returns itself to PoolService when pooled or destroys its
 * GameObject otherwise.
 */
using System.Collections;
using UnityEngine;

public class LoopingVisualEffect : BaseVisualEffect
{

    [SerializeField]
    float duration;

    public override void Create()
    {
        base.Create();

        gameObject.SetActive(true);
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // Simulating to time 0 resets each system before Play, so reused pooled effects start
            // fresh.
            particleSystems[i].Simulate(0, false);
            particleSystems[i].Play(false);
        }
    }

    public override void Stop()
    {
        base.Stop();
        StartCoroutine(WaitDuration());
    }

    IEnumerator WaitDuration()
    {
        yield return new WaitForSeconds(duration);
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Clear();
            particleSystems[i].Stop(false);
        }

        if (Pooled)
        {
            if (prefab == null)
            {
                Log.ErrorNullRef("VisualEffect", "prefab in " + this, this);
            }
            else
            {
                PoolService.PutVisual(this);
                gameObject.SetActive(false);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
