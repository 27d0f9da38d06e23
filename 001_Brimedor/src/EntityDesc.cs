/*
 * Abstract prefab descriptor with a 2D size that defaults to one by one.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class EntityDesc : PrefabDesc
{
    public Vector2 Size = Vector2.one;
}
