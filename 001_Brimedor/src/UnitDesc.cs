/*
 * Abstract entity descriptor for units that adds no members of its own.
 */
using UnityEngine;

[System.Serializable]
public abstract class UnitDesc : EntityDesc
{
}
