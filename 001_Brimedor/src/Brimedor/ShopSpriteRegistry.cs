/*
 * Maps shop sprite names to NamedSprite entries held on one shared instance, for both fixed slots
 * and lookup by name. The worker purchase, the gem and gold packages and the offer icons each have
 * a dedicated serialized field read through a static property. FindByName and FindByNames, by
 * contrast, search only the separate items list by its Name values. Because the list and the
 * fields are filled independently, a sprite reachable through a property is not guaranteed to be
 * found by name. Every accessor resolves through Instance at call time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brimedor {
public class ShopSpriteRegistry : Singleton<ShopSpriteRegistry> {
    /// <summary>
    /// Equals the 41 named sprite fields below: one worker, five gem packages, four gold packages
    /// and thirty-one offer icons. No code here keeps it in step with those fields or with items.
    /// </summary>
    public const int Length = 41;

    /// <summary>
    /// Entries can be null, which every lookup tolerates by testing desc != null before reading
    /// Name. A NamedSprite listed twice appears twice in FindByNames results.
    /// </summary>
    [SerializeField]
    List<NamedSprite> items;
    /// <summary>
    /// Exposes the live list, so edits made through it are seen by all later lookups.
    /// </summary>
    public static List<NamedSprite> Items {get {return Instance.items;}}

    /// <summary>
    /// Slots like this one are independent of items: assigning a sprite here does not add it to the
    /// name search. Each property simply reads its field through Instance when called.
    /// </summary>
    [SerializeField]
    NamedSprite buyworker;
    public static NamedSprite BuyWorker {get {return Instance.buyworker;}}

    [SerializeField]
    NamedSprite gempackage1;
    public static NamedSprite GemPackage1 {get {return Instance.gempackage1;}}

    [SerializeField]
    NamedSprite gempackage2;
    public static NamedSprite GemPackage2 {get {return Instance.gempackage2;}}

    [SerializeField]
    NamedSprite gempackage3;
    public static NamedSprite GemPackage3 {get {return Instance.gempackage3;}}

    [SerializeField]
    NamedSprite gempackage4;
    public static NamedSprite GemPackage4 {get {return Instance.gempackage4;}}

    [SerializeField]
    NamedSprite gempackage5;
    public static NamedSprite GemPackage5 {get {return Instance.gempackage5;}}

    [SerializeField]
    NamedSprite goldpackage1;
    public static NamedSprite GoldPackage1 {get {return Instance.goldpackage1;}}

    [SerializeField]
    NamedSprite goldpackage2;
    public static NamedSprite GoldPackage2 {get {return Instance.goldpackage2;}}

    [SerializeField]
    NamedSprite goldpackage3;
    public static NamedSprite GoldPackage3 {get {return Instance.goldpackage3;}}

    [SerializeField]
    NamedSprite goldpackage4;
    public static NamedSprite GoldPackage4 {get {return Instance.goldpackage4;}}

    [SerializeField]
    NamedSprite offericon_building;
    public static NamedSprite OfferIcon_building {get {return Instance.offericon_building;}}

    [SerializeField]
    NamedSprite offericon_gold;
    public static NamedSprite OfferIcon_gold {get {return Instance.offericon_gold;}}

    [SerializeField]
    NamedSprite offericon_mushroom;
    public static NamedSprite OfferIcon_mushroom {get {return Instance.offericon_mushroom;}}

    [SerializeField]
    NamedSprite offericon_spellfreeze;
    public static NamedSprite OfferIcon_SpellFreeze {get {return Instance.offericon_spellfreeze;}}

    [SerializeField]
    NamedSprite offericon_spellpyroblast;
    public static NamedSprite OfferIcon_SpellPyroblast {get {return Instance.offericon_spellpyroblast;}}

    [SerializeField]
    NamedSprite offericon_spellroot;
    public static NamedSprite OfferIcon_SpellRoot {get {return Instance.offericon_spellroot;}}

    [SerializeField]
    NamedSprite offericon_spellshock;
    public static NamedSprite OfferIcon_SpellShock {get {return Instance.offericon_spellshock;}}

    [SerializeField]
    NamedSprite offericon_trolldragonacid;
    public static NamedSprite OfferIcon_TrollDragonAcid {get {return Instance.offericon_trolldragonacid;}}

    [SerializeField]
    NamedSprite offericon_trolldragonfire;
    public static NamedSprite OfferIcon_TrollDragonFire {get {return Instance.offericon_trolldragonfire;}}

    [SerializeField]
    NamedSprite offericon_trolldwarfboomerang;
    public static NamedSprite OfferIcon_TrollDwarfBoomerang {get {return Instance.offericon_trolldwarfboomerang;}}

    [SerializeField]
    NamedSprite offericon_trolldwarfmace;
    public static NamedSprite OfferIcon_TrollDwarfMace {get {return Instance.offericon_trolldwarfmace;}}

    [SerializeField]
    NamedSprite offericon_trollemmaseeking;
    public static NamedSprite OfferIcon_TrollEmmaSeeking {get {return Instance.offericon_trollemmaseeking;}}

    [SerializeField]
    NamedSprite offericon_trollemmatrilane;
    public static NamedSprite OfferIcon_TrollEmmaTrilane {get {return Instance.offericon_trollemmatrilane;}}

    [SerializeField]
    NamedSprite offericon_trollfighterbrute;
    public static NamedSprite OfferIcon_TrollFighterBrute {get {return Instance.offericon_trollfighterbrute;}}

    [SerializeField]
    NamedSprite offericon_trollfightertank;
    public static NamedSprite OfferIcon_TrollFighterTank {get {return Instance.offericon_trollfightertank;}}

    [SerializeField]
    NamedSprite offericon_trollfusebomb;
    public static NamedSprite OfferIcon_TrollFuseBomb {get {return Instance.offericon_trollfusebomb;}}

    [SerializeField]
    NamedSprite offericon_trollfusecannon;
    public static NamedSprite OfferIcon_TrollFuseCannon {get {return Instance.offericon_trollfusecannon;}}

    [SerializeField]
    NamedSprite offericon_trollhack;
    public static NamedSprite OfferIcon_TrollHack {get {return Instance.offericon_trollhack;}}

    [SerializeField]
    NamedSprite offericon_trollhackgold;
    public static NamedSprite OfferIcon_TrollHackGold {get {return Instance.offericon_trollhackgold;}}

    [SerializeField]
    NamedSprite offericon_trollhildurbounce;
    public static NamedSprite OfferIcon_TrollHildurBounce {get {return Instance.offericon_trollhildurbounce;}}

    [SerializeField]
    NamedSprite offericon_trollhildurfrost;
    public static NamedSprite OfferIcon_TrollHildurFrost {get {return Instance.offericon_trollhildurfrost;}}

    [SerializeField]
    NamedSprite offericon_trollkettle;
    public static NamedSprite OfferIcon_TrollKettle {get {return Instance.offericon_trollkettle;}}

    [SerializeField]
    NamedSprite offericon_trollrockmolten;
    public static NamedSprite OfferIcon_TrollRockMolten {get {return Instance.offericon_trollrockmolten;}}

    [SerializeField]
    NamedSprite offericon_trollrockshield;
    public static NamedSprite OfferIcon_TrollRockShield {get {return Instance.offericon_trollrockshield;}}

    [SerializeField]
    NamedSprite offericon_trollshamanfire;
    public static NamedSprite OfferIcon_TrollShamanFire {get {return Instance.offericon_trollshamanfire;}}

    [SerializeField]
    NamedSprite offericon_trollshamanlightning;
    public static NamedSprite OfferIcon_TrollShamanLightning {get {return Instance.offericon_trollshamanlightning;}}

    [SerializeField]
    NamedSprite offericon_trollslingshotfrost;
    public static NamedSprite OfferIcon_TrollSlingshotFrost {get {return Instance.offericon_trollslingshotfrost;}}

    [SerializeField]
    NamedSprite offericon_trollslingshotmulti;
    public static NamedSprite OfferIcon_TrollSlingshotMulti {get {return Instance.offericon_trollslingshotmulti;}}

    [SerializeField]
    NamedSprite offericon_ultimateragnarok;
    public static NamedSprite OfferIcon_UltimateRagnarok {get {return Instance.offericon_ultimateragnarok;}}

    [SerializeField]
    NamedSprite offericon_upgrade;
    public static NamedSprite OfferIcon_upgrade {get {return Instance.offericon_upgrade;}}

    [SerializeField]
    NamedSprite offericon_worker;
    public static NamedSprite OfferIcon_worker {get {return Instance.offericon_worker;}}

    /// <summary>
    /// No startup work is needed, since everything the registry returns comes from serialized
    /// fields.
    /// </summary>
    protected override void Initialize() {}

    /// <summary>
    /// Makes an exact, case-sensitive match against NamedSprite.Name, so "offericon_gold" and
    /// "OfferIcon_gold" are different keys. The match is on the stored Name, not on the field or
    /// property name used to reach the same sprite.
    /// </summary>
    public static NamedSprite FindByName(string name) {
        return Items.FindFirstOrDefault(desc => desc != null && desc.Name == name);
    }

    /// <summary>
    /// Returns null when given no names, so a call with zero arguments cannot be told apart from a
    /// null array by its result. A non-empty call returns a fresh list, which may be empty.
    /// </summary>
    public static List<NamedSprite> FindByNames(params string[] names) {
        if(names == null || names.Length == 0)
            return null;

        // Results follow items order, not query order. If items holds entries named "b" then "a",
        // querying ("a", "b") returns the "b" entry first. Repeating a name in the query does not
        // repeat a result.
        return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
    }

    /// <summary>
    /// This overload is for List&lt;string&gt; callers. It shares the null-on-empty rule and the
    /// ordering of the params version, and it tests each entry against the whole list, so a long
    /// name list multiplies the work.
    /// </summary>
    public static List<NamedSprite> FindByNames(List<string> names) {
        if(names == null || names.Count == 0)
            return null;

        return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
    }
}
}
