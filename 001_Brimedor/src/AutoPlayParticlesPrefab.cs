#region using

using UnityEngine;

#endregion

/// <summary>
///     This scripts resides oin a wrapper gameobject containing one (or more) particle systems, a single-instance marker
///     gameobject and is responsibility for instantiating and reusing a prefab.
///     The single-instance marker and this script that corresponds to it are crucial for making sure particle system prefabs
///     is reused and can be used in a unity animation.
/// </summary>
public class AutoPlayParticlesPrefab : MonoBehaviour
{
    #region variables

    private GameObject systemRoot;
    private ParticleSystem[] systems;

    [SerializeField]
    private GameObject prefab;

    #endregion

    #region public methods

    /// <summary>
    /// Takes a pooled copy of the prefab under this object and plays it; it does nothing without a
    /// prefab, a pool or a parent.
    /// </summary>
    public void Init()
    {
        Log.ErrorIf("Common", prefab == null, ErrorCode.NoParticlePrefabInitialized, "No particle prefabs was initialised");

        if (prefab == null || ! PoolService.HasInstance() || transform == null || transform.parent == null)
        {
            return;
        }

        systemRoot = PoolService.Get(prefab, transform);
        systemRoot.transform.parent = transform;
        // The systems are read from the pooled instance under systemRoot.
        systems = systemRoot.GetComponentsInChildren<ParticleSystem>();
        PlaySystems();

        Log.ErrorIf("Common", systems == null || systems.Length == 0, ErrorCode.ParticleSystemNotFound, "Particle system prefab did not contain a particle system");
    }

    /// <summary>
    /// Both Awake and OnEnable try to set up, so a copy pooled by LateUpdate is fetched again when
    /// the object is re-enabled.
    /// </summary>
    public void Awake()
    {
        if (systemRoot == null || systems == null)
        {
            Init();
        }
    }

    public void OnEnable()
    {
        if (systemRoot == null || systems == null)
        {
            Init();
        }
        else
        {
            PlaySystems();
        }
    }

    public void OnDisable()
    {
        if (systems == null || systems.Length == 0)
        {
            return;
        }

        StopSystems();
    }

    public void PlaySystems()
    {
        for (var index = 0; index < systems.Length; index++)
        {
            systems[index].Play();
        }
    }

    public void StopSystems(bool alsoPoolAndDisable = false)
    {
        if (systems == null || systemRoot == null)
        {
            return;
        }

        for (var index = 0; index < systems.Length; index++)
        {
            systems[index].Stop();
        }

        if (alsoPoolAndDisable)
        {
            PoolService.Put(prefab, systemRoot);
            systems = null;
            systemRoot = null;
        }
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        if (systems == null || systemRoot == null)
        {
            return;
        }

        var done = true;
        if (systems.Length == 0)
        {
            done = true;
        }

        for (var index = 0; index < systems.Length; index++)
        {
            if (!systems[index].IsAlive()) 
                continue;

            done = false;
        }

        if (!done)
            return;

        StopSystems(true);
    }

    #endregion
}
