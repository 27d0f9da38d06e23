/*
 * Holds project-wide tuning values and effect prefabs in one ScriptableObject that callers reach
 * through the static Instance.
 */
using UnityEngine;

[System.Serializable]
public class Constants : ScriptableObject
{
    public float LobbingHeight;
    public float LobbingMinTime;

    public GameObject SquashPrefab;
    public GameObject BurnOutEffectPrefab;
    public GameObject BurnOutItemEffectPrefab;
    public GameObject PileOfAshesPrefab;
    public GameObject LightningDeathPrefab;
    public GameObject IceBlockPrefab;
    public GameObject ZappedSkeletonPrefab;
    public GameObject IcingEndEffect;

    public float FocusDuration;
    public float FocusDelay;

    public float RavePartyDuration;

    public GameObject BoulderImpactPrefab;

    public float UnitThickness = 0.3f;

    /// <summary>
    /// Prefers the asset held by a live ConstantsService singleton. Otherwise it loads the
    /// Constants asset from Resources on every access, because nothing is cached here, and yields
    /// null if that asset is missing or is not a Constants.
    /// </summary>
    public static Constants Instance
    {
        get
        {
            return Singleton<ConstantsService>.HasInstance()
                ? Singleton<ConstantsService>.Instance.Constants
                : Resources.Load("Constants") as Constants;
        }
    }
}
