/*
 * Scales each particle system's start size every frame by the x scale of a transform.
 */
using System.Collections.Generic;

using UnityEngine;

public class ScaleParticleSystem : MonoBehaviour
{
    [SerializeField]
    private List<ParticleSystem> systems;

    [SerializeField]
    private Transform scale;

    /// <summary>
    /// Base sizes captured in Start, matched by index to systems; scaling from these rather than
    /// the current size keeps changes from compounding, e.g. a base of 0.5 at scale 2 gives 1.
    /// </summary>
    private List<float> startSizes = new List<float>();

    public void Start()
    {
        for (int i = 0; i < systems.Count; i++)
        {
            ParticleSystem sys = systems[i];
            startSizes.Add(sys.startSize);
        }
    }

    public void Update()
    {
        for (int i = 0; i < systems.Count; i++)
        {
            ParticleSystem sys = systems[i];
            sys.startSize = scale.localScale.x * startSizes[i];
        }
    }
}
