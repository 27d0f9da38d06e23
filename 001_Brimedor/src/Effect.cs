/*
 * Spawns one pooled effect instance at a time, at the anchor or at a given position, parents it to
 * the anchor if asked, and sets its depth from ZOrder. Every Play overload ends in the
 * four-argument form, which first stops the previous instance, so only one instance is tracked.
 * When SoftStop is set, Stop broadcasts OnStopEffect so the instance can end by itself; otherwise
 * it returns the instance to the pool.
 */
using System;
using Brimedor;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Effect
{
    public enum ZOrder
    {
        InPlace,
        BackInLayer,
        FrontInLayer,
        Back,
        Front
    };

    public GameObject Prefab;
    public Vector3    Offset;

    [RequiredField]
    public Transform Anchor;

    public bool Anchored;
    public ZOrder zOrder;
    public bool SoftStop;

    private GameObject instance;
    private bool       stopped = true;

    public bool Playing
    {
        get { return !stopped; }
    }

    public GameObject Play()
    {
        return Play(Prefab);
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public GameObject Play(GameObject prefab)
    {
        // A missing anchor is only logged; play goes on at the world origin with no parent.
        if (Anchor == null)
        {
            Log.ErrorNullRef("Effect", "Missing Anchor in effect when spawning " + prefab);
        }

        return Play(prefab, Anchor != null ? Anchor.position : Vector3.zero, Anchored ? Anchor : null, zOrder);
    }

    public GameObject Play(Vector2 position)
    {
        return Play(Prefab, position, Anchored ? Anchor : null, zOrder);
    }

    public GameObject Play(GameObject prefab, Vector3 position, Transform parent, ZOrder zOrder)
    {
        Stop();

        stopped = false;

        instance = (GameObject)PoolService.Instantiate(prefab, position + Offset, Quaternion.identity);

        if (parent)
        {
            instance.transform.parent = parent;
            // Assigning parent keeps the world scale by changing localScale; resetting it to one
            // makes the instance take on the anchor's scale.
            instance.transform.localScale = Vector3.one;
        }

        var z = 0.0f;
        switch (zOrder)
        {
            case ZOrder.InPlace:
                z = position.z;
                break;
            case ZOrder.Back:
                z = ZSorter.GetBackZ();
                break;
            case ZOrder.Front:
                z = ZSorter.GetFrontZ();
                break;
            case ZOrder.BackInLayer:
                // Layer depths use the lane row found by flooring y, so y 2.7 sorts in row 2.
                z = ZSorter.GetBackLayerZ(Mathf.FloorToInt(position.y));
                break;
            case ZOrder.FrontInLayer:
                z = ZSorter.GetFrontLayerZ(Mathf.FloorToInt(position.y));
                break;
        }
        instance.transform.SetZ(z);

        return instance;
    }

    public void Stop()
    {
        // stopped starts true, so a Stop before any Play, or a second Stop, does nothing.
        if (stopped)
        {
            return;
        }
        stopped = true;

        if (SoftStop && instance)
        {
            instance.BroadcastMessage("OnStopEffect");
        }
        else
        {
            PoolService.Destroy(instance);
        }
    }
}
