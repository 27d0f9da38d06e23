/*
 * Gives static access, through the shared Instance, to projectile descriptors: a serialized items
 * list searched by name, plus sixteen serialized fields each exposed through a matching property.
 * The lookups compare against ProjectileDesc.Name rather than a Unity object name. Like the field
 * properties, they read Instance on every call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brimedor {
public class ProjectileRegistry : Singleton<ProjectileRegistry> {
    /// <summary>
    /// Matches the sixteen named descriptor fields below. It is a hand-kept count and is not
    /// derived from items.
    /// </summary>
    public const int Length = 16;

    [SerializeField]
    List<ProjectileDesc> items;
    /// <summary>
    /// Returns the shared serialized list by reference, so changing it through this property
    /// changes later FindByName and FindByNames results.
    /// </summary>
    public static List<ProjectileDesc> Items {get {return Instance.items;}}

    /// <summary>
    /// Each of these fields is set in the inspector separately from items. The property beside it
    /// reads the field through Instance on each call, and no lookup by Name is involved.
    /// </summary>
    [SerializeField]
    ProjectileDesc projectilehammerright;
    public static ProjectileDesc ProjectileHammerRight {get {return Instance.projectilehammerright;}}

    [SerializeField]
    ProjectileDesc projectileinvisible;
    public static ProjectileDesc ProjectileInvisible {get {return Instance.projectileinvisible;}}

    [SerializeField]
    ProjectileDesc projectiletrollemmaseeking;
    public static ProjectileDesc ProjectileTrollEmmaSeeking {get {return Instance.projectiletrollemmaseeking;}}

    [SerializeField]
    ProjectileDesc projectiletrollemmatrilane;
    public static ProjectileDesc ProjectileTrollEmmaTrilane {get {return Instance.projectiletrollemmatrilane;}}

    [SerializeField]
    ProjectileDesc projectiletrollfusebomb;
    public static ProjectileDesc ProjectileTrollFuseBomb {get {return Instance.projectiletrollfusebomb;}}

    [SerializeField]
    ProjectileDesc projectiletrollfusecannon;
    public static ProjectileDesc ProjectileTrollFuseCannon {get {return Instance.projectiletrollfusecannon;}}

    [SerializeField]
    ProjectileDesc projectiletrollhildurbounce;
    public static ProjectileDesc ProjectileTrollHildurBounce {get {return Instance.projectiletrollhildurbounce;}}

    [SerializeField]
    ProjectileDesc projectiletrollhildurfrost;
    public static ProjectileDesc ProjectileTrollHildurFrost {get {return Instance.projectiletrollhildurfrost;}}

    [SerializeField]
    ProjectileDesc projectiletrollslingshotfrost;
    public static ProjectileDesc ProjectileTrollSlingshotFrost {get {return Instance.projectiletrollslingshotfrost;}}

    [SerializeField]
    ProjectileDesc projectiletrollslingshotmulti;
    public static ProjectileDesc ProjectileTrollSlingshotMulti {get {return Instance.projectiletrollslingshotmulti;}}

    [SerializeField]
    ProjectileDesc projectilevikingfrostcaster;
    public static ProjectileDesc ProjectileVikingFrostCaster {get {return Instance.projectilevikingfrostcaster;}}

    [SerializeField]
    ProjectileDesc thor_mjolnir_left;
    public static ProjectileDesc Thor_Mjolnir_Left {get {return Instance.thor_mjolnir_left;}}

    [SerializeField]
    ProjectileDesc thor_mjolnir_right;
    public static ProjectileDesc Thor_Mjolnir_Right {get {return Instance.thor_mjolnir_right;}}

    [SerializeField]
    ProjectileDesc trolldwarf_ball;
    public static ProjectileDesc TrollDwarf_Ball {get {return Instance.trolldwarf_ball;}}

    [SerializeField]
    ProjectileDesc trolldwarf_ball_up;
    public static ProjectileDesc TrollDwarf_Ball_Up {get {return Instance.trolldwarf_ball_up;}}

    [SerializeField]
    ProjectileDesc vikingrangedbow_arrow;
    public static ProjectileDesc VikingRangedBow_Arrow {get {return Instance.vikingrangedbow_arrow;}}

    protected override void Initialize() {}

    /// <summary>
    /// Skips null entries before reading Name. The comparison is exact and case-sensitive, so a
    /// descriptor is found only by its Name value, whatever field or property name also refers to
    /// it.
    /// </summary>
    public static ProjectileDesc FindByName(string name) {
        return Items.FindFirstOrDefault(desc => desc != null && desc.Name == name);
    }

    /// <summary>
    /// A null or empty names argument yields null instead of an empty list. Otherwise the result is
    /// a fresh list in items order, and it may be empty.
    /// </summary>
    public static List<ProjectileDesc> FindByNames(params string[] names) {
        if(names == null || names.Length == 0)
            return null;

        return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
    }

    /// <summary>
    /// This is the List-based twin of the params overload, with identical null, empty and ordering
    /// rules.
    /// </summary>
    public static List<ProjectileDesc> FindByNames(List<string> names) {
        if(names == null || names.Count == 0)
            return null;

        return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
    }
}
}
