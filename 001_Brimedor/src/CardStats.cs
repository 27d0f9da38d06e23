/*
 * Serializable card stat block with five float values and a target area, each exposed only through
 * a read-only property.
 */
using System;
using UnityEngine;

[Serializable]
public class CardStats
{
    /// <summary>
    /// Range limits only the inspector slider to 0..1; values written by other means are not
    /// clamped.
    /// </summary>
    [Range(0.0f, 1.0f), SerializeField]
    float defense;
    [Range(0.0f, 1.0f), SerializeField]
    float attack;
    [Range(0.0f, 1.0f), SerializeField]
    float rangedAttack;
    [Range(0.0f, 1.0f), SerializeField]
    float meleeAttack;
    [Range(0.0f, 1.0f), SerializeField]
    float range;
    [SerializeField]
    TargetArea area;

    public float MeleeAttack {  get { return meleeAttack; } }

    public float RangedAttack { get { return rangedAttack; } }

    public float Attack { get { return attack; } }

    public float Defense { get { return defense; } }

    public float Range { get { return range; } }

    public TargetArea Area { get { return area; } }
}
