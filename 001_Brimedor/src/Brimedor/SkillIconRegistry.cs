/*
 * Holds the skill icon sprites assigned in the Unity Inspector and exposes them through static
 * accessors on the singleton instance. Each icon can be reached in two ways: through an
 * individually named field with its own property, and as an entry in the items list that the name
 * lookups search. These are separate pieces of serialized data, so a sprite reached through a
 * property is found by name only if it is also in items. Every accessor and lookup reads the
 * instance at call time and caches nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Brimedor {
    /// <summary>
    /// Registry with all possible skill icons in the game.
    /// Singleton.
    /// </summary>
    public class SkillIconRegistry : Singleton<SkillIconRegistry> {
        /// <summary>
        /// Equals the count of individually named sprite fields below (24); nothing in this class
        /// compares it with items.Count.
        /// </summary>
        public const int Length = 24;

        /// <summary>
        /// The only source searched by FindByName and FindByNames; null entries are allowed and the
        /// lookups skip them.
        /// </summary>
        [SerializeField] List<NamedSprite> items;
        [SerializeField] NamedSprite berserk;
        [SerializeField] NamedSprite bounce;
        [SerializeField] NamedSprite buildinglevel;
        [SerializeField] NamedSprite burn;
        [SerializeField] NamedSprite chill;
        [SerializeField] NamedSprite critical;
        [SerializeField] NamedSprite doubleshot;
        [SerializeField] NamedSprite extralightning;
        [SerializeField] NamedSprite firelevel;
        [SerializeField] NamedSprite freeze;
        [SerializeField] NamedSprite frostcampaign;
        [SerializeField] NamedSprite knockback;
        [SerializeField] NamedSprite lightning;
        [SerializeField] NamedSprite regen;
        [SerializeField] NamedSprite root;
        [SerializeField] NamedSprite shield;
        [SerializeField] NamedSprite shield2;
        [SerializeField] NamedSprite spawnberserk;
        [SerializeField] NamedSprite spelllevel;
        [SerializeField] NamedSprite splash;
        [SerializeField] NamedSprite stun;
        [SerializeField] NamedSprite trishot;
        [SerializeField] NamedSprite ultimatelevel;
        [SerializeField] NamedSprite unitlevel;

        public static List<NamedSprite> Items { get { return Instance.items; } }
        /// <summary>
        /// Each property returns the matching field of Instance directly with no name lookup, so
        /// renaming an entry in items does not affect it.
        /// </summary>
        public static NamedSprite Berserk { get { return Instance.berserk; } }
        public static NamedSprite Bounce { get { return Instance.bounce; } }
        public static NamedSprite BuildingLevel { get { return Instance.buildinglevel; } }
        public static NamedSprite Burn { get { return Instance.burn; } }
        public static NamedSprite Chill { get { return Instance.chill; } }
        public static NamedSprite Critical { get { return Instance.critical; } }
        public static NamedSprite DoubleShot { get { return Instance.doubleshot; } }
        public static NamedSprite ExtraLightning { get { return Instance.extralightning; } }
        public static NamedSprite FireLevel { get { return Instance.firelevel; } }
        public static NamedSprite Freeze { get { return Instance.freeze; } }
        public static NamedSprite FrostCampaign { get { return Instance.frostcampaign; } }
        public static NamedSprite Knockback { get { return Instance.knockback; } }
        public static NamedSprite Lightning { get { return Instance.lightning; } }
        public static NamedSprite Regen { get { return Instance.regen; } }
        public static NamedSprite Root { get { return Instance.root; } }
        public static NamedSprite Shield { get { return Instance.shield; } }
        public static NamedSprite Shield2 { get { return Instance.shield2; } }
        public static NamedSprite SpawnBerserk { get { return Instance.spawnberserk; } }
        public static NamedSprite SpellLevel { get { return Instance.spelllevel; } }
        public static NamedSprite Splash { get { return Instance.splash; } }
        public static NamedSprite Stun { get { return Instance.stun; } }
        public static NamedSprite TriShot { get { return Instance.trishot; } }
        public static NamedSprite UltimateLevel { get { return Instance.ultimatelevel; } }
        public static NamedSprite UnitLevel { get { return Instance.unitlevel; } }

        /// <summary>
        /// No setup is needed because all data comes from serialization.
        /// </summary>
        protected override void Initialize() { }

        public static NamedSprite FindByName(string name) {
            // The predicate compares Name exactly and case-sensitively and rejects null entries.
            return Items.FindFirstOrDefault(delegate(NamedSprite desc) { return desc != null && desc.Name == name; });
        }

        public static List<NamedSprite> FindByNames(params string[] names) {
            // Null or empty input returns null rather than an empty list, so callers must check
            // for null before iterating.
            if (names == null || names.Length == 0) return null;
            // List.FindAll builds a new list in items order, not names order, and gives an empty
            // list when nothing matches; for example, names {"stun","burn"} against items [burn,
            // chill, stun] returns [burn, stun].
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }

        /// <summary>
        /// Does the same filtering as the array overload for callers that already hold a List.
        /// </summary>
        public static List<NamedSprite> FindByNames(List<string> names) {
            if (names == null || names.Count == 0) return null;
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }
    }
}
