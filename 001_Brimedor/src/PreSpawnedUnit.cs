/*
 * Serializable unit placement at X, Y with a protection flag and a health percent that defaults to
 * 1.
 */
using System;

[Serializable]
public class PreSpawnedUnit
{
    public UnitDesc Desc;
    public bool Protected;
    public float HealthPercent = 1.0f;

    public int X;
    public int Y;
}
