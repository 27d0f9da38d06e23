/*
 * Serves as a singleton catalogue of slot sprites, filled in the Unity Inspector and read through
 * static members. Each sprite is stored twice over: once in a dedicated field exposed by a typed
 * property, and once as an entry of the items list. Only items takes part in lookups by name, so
 * keeping the two in step is up to whoever edits the serialized data. The lookups return matches
 * from items by comparing each entry's Name against the requested strings, and the instance is
 * read afresh on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brimedor {
    /// <summary>
    /// Registry with all possible slot sprites in the game.
    /// Singleton.
    /// </summary>
    public class SlotSpriteRegistry : Singleton<SlotSpriteRegistry> {
        /// <summary>
        /// Matches the 27 dedicated sprite fields declared below; the code never checks it against
        /// the number of entries in items.
        /// </summary>
        public const int Length = 27;

        /// <summary>
        /// Searched by the lookup methods in its stored order; null entries are tolerated because
        /// each predicate tests for null first.
        /// </summary>
        [SerializeField] List<NamedSprite> items;
        [SerializeField] NamedSprite spellfreeze;
        [SerializeField] NamedSprite spellhammer;
        [SerializeField] NamedSprite spellpyroblast;
        [SerializeField] NamedSprite spellroot;
        [SerializeField] NamedSprite spellshock;
        [SerializeField] NamedSprite trollcauldronfire;
        [SerializeField] NamedSprite trolldragonacid;
        [SerializeField] NamedSprite trolldragonfire;
        [SerializeField] NamedSprite trolldwarfboomerang;
        [SerializeField] NamedSprite trolldwarfmace;
        [SerializeField] NamedSprite trollemmaseeking;
        [SerializeField] NamedSprite trollemmatrilane;
        [SerializeField] NamedSprite trollfighterbrute;
        [SerializeField] NamedSprite trollfightertank;
        [SerializeField] NamedSprite trollfusebomb;
        [SerializeField] NamedSprite trollfusecannon;
        [SerializeField] NamedSprite trollhack;
        [SerializeField] NamedSprite trollhackgold;
        [SerializeField] NamedSprite trollhildurbounce;
        [SerializeField] NamedSprite trollhildurfrost;
        [SerializeField] NamedSprite trollrockmolten;
        [SerializeField] NamedSprite trollrockshield;
        [SerializeField] NamedSprite trollshamanfire;
        [SerializeField] NamedSprite trollshamanlightning;
        [SerializeField] NamedSprite trollslingshotfrost;
        [SerializeField] NamedSprite trollslingshotmulti;
        [SerializeField] NamedSprite ultimateragnarok;

        /// <summary>
        /// Returns the live serialized list, not a copy, so changes made through it alter what
        /// later lookups see.
        /// </summary>
        public static List<NamedSprite> Items { get { return Instance.items; } }
        /// <summary>
        /// Each typed property reads one field of Instance and does not depend on the contents of
        /// items.
        /// </summary>
        public static NamedSprite SpellFreeze { get { return Instance.spellfreeze; } }
        public static NamedSprite SpellHammer { get { return Instance.spellhammer; } }
        public static NamedSprite SpellPyroblast { get { return Instance.spellpyroblast; } }
        public static NamedSprite SpellRoot { get { return Instance.spellroot; } }
        public static NamedSprite SpellShock { get { return Instance.spellshock; } }
        public static NamedSprite TrollCauldronFire { get { return Instance.trollcauldronfire; } }
        public static NamedSprite TrollDragonAcid { get { return Instance.trolldragonacid; } }
        public static NamedSprite TrollDragonFire { get { return Instance.trolldragonfire; } }
        public static NamedSprite TrollDwarfBoomerang { get { return Instance.trolldwarfboomerang; } }
        public static NamedSprite TrollDwarfMace { get { return Instance.trolldwarfmace; } }
        public static NamedSprite TrollEmmaSeeking { get { return Instance.trollemmaseeking; } }
        public static NamedSprite TrollEmmaTrilane { get { return Instance.trollemmatrilane; } }
        public static NamedSprite TrollFighterBrute { get { return Instance.trollfighterbrute; } }
        public static NamedSprite TrollFighterTank { get { return Instance.trollfightertank; } }
        public static NamedSprite TrollFuseBomb { get { return Instance.trollfusebomb; } }
        public static NamedSprite TrollFuseCannon { get { return Instance.trollfusecannon; } }
        public static NamedSprite TrollHack { get { return Instance.trollhack; } }
        public static NamedSprite TrollHackGold { get { return Instance.trollhackgold; } }
        public static NamedSprite TrollHildurBounce { get { return Instance.trollhildurbounce; } }
        public static NamedSprite TrollHildurFrost { get { return Instance.trollhildurfrost; } }
        public static NamedSprite TrollRockMolten { get { return Instance.trollrockmolten; } }
        public static NamedSprite TrollRockShield { get { return Instance.trollrockshield; } }
        public static NamedSprite TrollShamanFire { get { return Instance.trollshamanfire; } }
        public static NamedSprite TrollShamanLightning { get { return Instance.trollshamanlightning; } }
        public static NamedSprite TrollSlingshotFrost { get { return Instance.trollslingshotfrost; } }
        public static NamedSprite TrollSlingshotMulti { get { return Instance.trollslingshotmulti; } }
        public static NamedSprite UltimateRagnarok { get { return Instance.ultimateragnarok; } }

        /// <summary>
        /// Left empty because the registry keeps no state beyond its serialized fields.
        /// </summary>
        protected override void Initialize() { }

        public static NamedSprite FindByName(string name) {
            // An entry matches only when it is non-null and its Name equals the argument exactly,
            // including case.
            return Items.FindFirstOrDefault(delegate(NamedSprite desc) { return desc != null && desc.Name == name; });
        }

        public static List<NamedSprite> FindByNames(params string[] names) {
            // A null or zero-length argument short-circuits to null, so an empty query yields null
            // and not an empty list.
            if (names == null || names.Length == 0) return null;
            // Each item is kept if its Name appears anywhere in names, and results follow items
            // order; a name given twice still yields one result per matching item, while two items
            // that share a name are both returned.
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }
        
        public static List<NamedSprite> FindByNames(List<string> names) {
            // Treats a null or empty List the same way the array overload treats a null or empty
            // array, returning null.
            if (names == null || names.Count == 0) return null;
            // List.Contains tests membership with default string equality, so matching is exact
            // and case-sensitive, as in the array overload.
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }
    }
}
