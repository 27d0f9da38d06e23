/*
 * Holds a scene-configured set of effect prefabs as GameObject references and exposes them through
 * static members that all read a single shared Instance at call time. There are two independent
 * serialized sources: the items list, which the name lookups search, and one field per effect,
 * each read through its own static property. Nothing shown ties the two together. A prefab
 * assigned to a field but left out of items is reachable only through its property, and one that
 * is only in items is reachable only by name. No static member caches anything of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brimedor {
public class EffectRegistry : Singleton<EffectRegistry> {
    /// <summary>
    /// Equals the 49 named effect fields declared below, counted one by one. Nothing here checks it
    /// against those fields or against items, so adding or removing a field means updating this
    /// number by hand.
    /// </summary>
    public const int Length = 49;

    /// <summary>
    /// This is the list that FindByName and FindByNames search. Entries may be null, and both
    /// lookups skip them. The order of this list decides the order of FindByNames results.
    /// </summary>
    [SerializeField]
    List<GameObject> items;
    /// <summary>
    /// Returns the serialized list object itself rather than a copy. A caller that adds or removes
    /// entries through it changes what every later lookup sees.
    /// </summary>
    public static List<GameObject> Items {get {return Instance.items;}}

    /// <summary>
    /// Each field pairs with the static property right after it. The field is assigned in the
    /// inspector, and the property reads it through Instance on every call, returning whatever that
    /// slot holds.
    /// </summary>
    [SerializeField]
    GameObject barricadedeath;
    public static GameObject BarricadeDeath {get {return Instance.barricadedeath;}}

    [SerializeField]
    GameObject burningdeath;
    public static GameObject BurningDeath {get {return Instance.burningdeath;}}

    [SerializeField]
    GameObject burnloop;
    public static GameObject BurnLoop {get {return Instance.burnloop;}}

    [SerializeField]
    GameObject chillloop;
    public static GameObject ChillLoop {get {return Instance.chillloop;}}

    [SerializeField]
    GameObject dragonfirebreath;
    public static GameObject DragonFirebreath {get {return Instance.dragonfirebreath;}}

    [SerializeField]
    GameObject electrocuteskeleton;
    public static GameObject ElectrocuteSkeleton {get {return Instance.electrocuteskeleton;}}

    [SerializeField]
    GameObject emitrootstest;
    public static GameObject EmitRootsTest {get {return Instance.emitrootstest;}}

    [SerializeField]
    GameObject enragewolfshout;
    public static GameObject EnrageWolfShout {get {return Instance.enragewolfshout;}}

    [SerializeField]
    GameObject explosionsmall;
    public static GameObject ExplosionSmall {get {return Instance.explosionsmall;}}

    [SerializeField]
    GameObject fallingmeteor;
    public static GameObject FallingMeteor {get {return Instance.fallingmeteor;}}

    [SerializeField]
    GameObject fireaoe;
    public static GameObject FireAoe {get {return Instance.fireaoe;}}

    [SerializeField]
    GameObject freezeaoe;
    public static GameObject FreezeAoe {get {return Instance.freezeaoe;}}

    [SerializeField]
    GameObject freezedeath;
    public static GameObject FreezeDeath {get {return Instance.freezedeath;}}

    [SerializeField]
    GameObject freezedeathsmoke;
    public static GameObject FreezeDeathSmoke {get {return Instance.freezedeathsmoke;}}

    [SerializeField]
    GameObject freezeloop;
    public static GameObject FreezeLoop {get {return Instance.freezeloop;}}

    [SerializeField]
    GameObject freezeloopend;
    public static GameObject FreezeLoopEnd {get {return Instance.freezeloopend;}}

    [SerializeField]
    GameObject frostbreath;
    public static GameObject FrostBreath {get {return Instance.frostbreath;}}

    [SerializeField]
    GameObject genericmarker3x3;
    public static GameObject GenericMarker3x3 {get {return Instance.genericmarker3x3;}}

    [SerializeField]
    GameObject genericmarkeraoe;
    public static GameObject GenericMarkerAoe {get {return Instance.genericmarkeraoe;}}

    [SerializeField]
    GameObject hasteloop;
    public static GameObject HasteLoop {get {return Instance.hasteloop;}}

    [SerializeField]
    GameObject healthregen;
    public static GameObject HealthRegen {get {return Instance.healthregen;}}

    [SerializeField]
    GameObject impactfire;
    public static GameObject ImpactFire {get {return Instance.impactfire;}}

    [SerializeField]
    GameObject impactfrost;
    public static GameObject ImpactFrost {get {return Instance.impactfrost;}}

    [SerializeField]
    GameObject impactregular;
    public static GameObject ImpactRegular {get {return Instance.impactregular;}}

    [SerializeField]
    GameObject invulnerable;
    public static GameObject Invulnerable {get {return Instance.invulnerable;}}

    [SerializeField]
    GameObject lightningstrike;
    public static GameObject LightningStrike {get {return Instance.lightningstrike;}}

    [SerializeField]
    GameObject markerfire3x3;
    public static GameObject MarkerFire3x3 {get {return Instance.markerfire3x3;}}

    [SerializeField]
    GameObject markerfreeze3x3;
    public static GameObject MarkerFreeze3x3 {get {return Instance.markerfreeze3x3;}}

    [SerializeField]
    GameObject markerhammerlane;
    public static GameObject MarkerHammerLane {get {return Instance.markerhammerlane;}}

    [SerializeField]
    GameObject markerlightning1x1;
    public static GameObject MarkerLightning1x1 {get {return Instance.markerlightning1x1;}}

    [SerializeField]
    GameObject markernaturelane;
    public static GameObject MarkerNatureLane {get {return Instance.markernaturelane;}}

    [SerializeField]
    GameObject mojopickupeffect;
    public static GameObject MojoPickupEffect {get {return Instance.mojopickupeffect;}}

    [SerializeField]
    GameObject pileofashes;
    public static GameObject PileOfAshes {get {return Instance.pileofashes;}}

    [SerializeField]
    GameObject placeholderloop;
    public static GameObject PlaceholderLoop {get {return Instance.placeholderloop;}}

    [SerializeField]
    GameObject placeholderoneshot;
    public static GameObject PlaceholderOneShot {get {return Instance.placeholderoneshot;}}

    [SerializeField]
    GameObject rockaoe;
    public static GameObject RockAoe {get {return Instance.rockaoe;}}

    [SerializeField]
    GameObject rockstun;
    public static GameObject RockStun {get {return Instance.rockstun;}}

    [SerializeField]
    GameObject rootaoe;
    public static GameObject RootAoe {get {return Instance.rootaoe;}}

    [SerializeField]
    GameObject rootbuffloop;
    public static GameObject RootBuffLoop {get {return Instance.rootbuffloop;}}

    [SerializeField]
    GameObject shieldfriendlyloop;
    public static GameObject ShieldFriendlyLoop {get {return Instance.shieldfriendlyloop;}}

    [SerializeField]
    GameObject shieldhostileloop;
    public static GameObject ShieldHostileLoop {get {return Instance.shieldhostileloop;}}

    [SerializeField]
    GameObject shieldloop;
    public static GameObject ShieldLoop {get {return Instance.shieldloop;}}

    [SerializeField]
    GameObject shieldmaidengroundburst;
    public static GameObject ShieldmaidenGroundBurst {get {return Instance.shieldmaidengroundburst;}}

    [SerializeField]
    GameObject shieldmaidenimpact;
    public static GameObject ShieldmaidenImpact {get {return Instance.shieldmaidenimpact;}}

    [SerializeField]
    GameObject shieldmaidenshieldpulse;
    public static GameObject ShieldmaidenShieldPulse {get {return Instance.shieldmaidenshieldpulse;}}

    [SerializeField]
    GameObject spellrootlane;
    public static GameObject SpellRootLane {get {return Instance.spellrootlane;}}

    [SerializeField]
    GameObject stunloop;
    public static GameObject StunLoop {get {return Instance.stunloop;}}

    [SerializeField]
    GameObject wolfeyeglow;
    public static GameObject WolfEyeGlow {get {return Instance.wolfeyeglow;}}

    [SerializeField]
    GameObject wolfrage;
    public static GameObject WolfRage {get {return Instance.wolfrage;}}

    /// <summary>
    /// Left empty because the registry has no setup of its own; all of its data arrives through the
    /// serialized fields above.
    /// </summary>
    protected override void Initialize() {}

    /// <summary>
    /// Matches on the Unity object name with ordinary string equality, which is ordinal and
    /// case-sensitive, so "FireAoe" does not find an object named "fireaoe". Null entries are
    /// skipped before name is read.
    /// </summary>
    public static GameObject FindByName(string name) {
        return Items.FindFirstOrDefault(desc => desc != null && desc.name == name);
    }

    /// <summary>
    /// Returns null, not an empty list, when names is null or has no elements. Callers must
    /// therefore handle both null and an empty list, which comes back when no name matches.
    /// </summary>
    public static List<GameObject> FindByNames(params string[] names) {
        if(names == null || names.Length == 0)
            return null;

        // Builds a new list in items order, not in the order of names. With items [A, B, C] and
        // names ("C", "A"), the result is [A, C]. A name given twice adds nothing extra, and a
        // name that matches nothing is dropped silently. Each entry is tested against every name,
        // so cost grows with items times names.
        return Items.FindAll(desc => desc != null && names.Contains(desc.name));
    }

    /// <summary>
    /// Follows the same rules as the params overload, for callers that already hold a List. Here
    /// Contains is List.Contains rather than the LINQ extension, with the same case-sensitive
    /// equality.
    /// </summary>
    public static List<GameObject> FindByNames(List<string> names) {
        if(names == null || names.Count == 0)
            return null;

        return Items.FindAll(desc => desc != null && names.Contains(desc.name));
    }
}
}
