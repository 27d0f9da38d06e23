using System;
using UnityEngine;

public class BaseVisualEffect : BehaviourExt
{
    /// <summary>
    /// <para>The list of all the effect meshes found in this visual effect is the hierarchy.</para>
    /// </summary>
    [SerializeField]
    protected VisualEffectMesh[] effectMeshes;
    /// <summary>
    ///<para> The list of all the particle systems that can be found in this effect's hierarchy.</para>
    /// </summary>
    [SerializeField]
    protected ParticleSystem[] particleSystems;
    /// <summary>
    /// <para>The prefab that was used to instantiate this effect.</para>
    /// </summary>
    protected UnityEngine.Object prefab;
    /// <summary>
    /// <para>True if the visual effect comes from a a pool.</para>
    /// </summary>
    [SerializeField]
    private bool pooled = true;

    /// <summary>
    /// <para>Sets and gets the prefab attribute.</para>
    /// </summary>
    public UnityEngine.Object Prefab
    {
        get
        {
            return this.prefab;
        }
        set
        {
            // A null value is logged and ignored, so the previous prefab stays in place and the
            // getter may still return null if none was ever set.
            if (value == null)
            {
                Log.WarnNullRef("VisualEffect", "Prefab", this);
            }
            else
            {
                this.prefab = value;
            }
        }
    }

    public bool Pooled
    {
        get
        {
            return pooled;
        } 
    }

    /// <summary>
    /// <para>Checks the renderers in this effect and resets the attributes that mark that the properties have been changed at initialization.</para>
    /// </summary>
    public void ResetMeshes()
    {
        // Assumes effectMeshes is assigned; an unset serialized array has length zero in the
        // inspector, but a null array here would throw.
        for (int i = 0; i < this.effectMeshes.Length; i++)
        {
            this.effectMeshes[i].Initialize();
        }
    }

    /// <summary>
    /// Empty hooks that subclasses override to start and stop the effect.
    /// </summary>
    public virtual void Create()
    {
    }

    public virtual void Stop()
    {
    }
}
