/*
 * Visual for sending ravens: each action starts a pausable coroutine after the base handling. On
 * destroy it returns every tracked raven to the pool and hides the Hunin and Munin renderers.
 */
using System.Collections.Generic;
using UnityEngine;

public class OdinSendRavenVisual : Visual
{
    public GameObject RavenPrefab;
    public Renderer Hunin;
    public Renderer Munin;

    private List<GameObject> ravens = new List<GameObject>();

    public override void DoAction(Ability ability)
    {
        base.DoAction(ability);
        StartPausableCoroutine(Action(ability));
    }

    private System.Collections.IEnumerator Action(Ability ability)
    {
        yield return null;
    }

    /// <summary>
    /// Hides both renderers whether or not any raven was spawned.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < ravens.Count; i++)
        {
            PoolService.Destroy(ravens[i]);
        }
        Hunin.enabled = false;
        Munin.enabled = false;
    }
}
