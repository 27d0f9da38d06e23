/*
 * Provides the stat icon sprites as a singleton registry whose data is set in the Unity Inspector.
 * Static properties return individual sprites from dedicated fields, while the name lookups scan
 * only the items list. A sprite placed only in a dedicated field is therefore invisible to lookups
 * by name. All reads go through the singleton instance each time they are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brimedor {
    /// <summary>
    /// Registry with all possible stat icons in the game.
    /// Singleton.
    /// </summary>
    public class StatSpriteRegistry : Singleton<StatSpriteRegistry> {
        /// <summary>
        /// Counts the 18 dedicated sprite fields below; it is not derived from or checked against
        /// items.
        /// </summary>
        public const int Length = 18;

        /// <summary>
        /// The list that FindByName and FindByNames scan, in stored order and skipping null
        /// entries.
        /// </summary>
        [SerializeField] List<NamedSprite> items;
        [SerializeField] NamedSprite bonusmojo;
        [SerializeField] NamedSprite cooldown;
        [SerializeField] NamedSprite damage;
        [SerializeField] NamedSprite dmgperhit;
        [SerializeField] NamedSprite dmgpersec;
        [SerializeField] NamedSprite gemcost;
        [SerializeField] NamedSprite gemscapacity;
        [SerializeField] NamedSprite gemsperday;
        [SerializeField] NamedSprite gemsstorage;
        [SerializeField] NamedSprite goldcapacity;
        [SerializeField] NamedSprite goldcost;
        [SerializeField] NamedSprite goldperhour;
        [SerializeField] NamedSprite goldstorage;
        [SerializeField] NamedSprite health;
        [SerializeField] NamedSprite mojocost;
        [SerializeField] NamedSprite supplycapacity;
        [SerializeField] NamedSprite supplyperhour;
        [SerializeField] NamedSprite supplystorage;

        /// <summary>
        /// Exposes the serialized list itself, so callers that modify it change every later lookup.
        /// </summary>
        public static List<NamedSprite> Items { get { return Instance.items; } }
        /// <summary>
        /// These properties bypass items and return the dedicated field straight from Instance.
        /// </summary>
        public static NamedSprite BonusMojo { get { return Instance.bonusmojo; } }
        public static NamedSprite Cooldown { get { return Instance.cooldown; } }
        public static NamedSprite Damage { get { return Instance.damage; } }
        public static NamedSprite DmgPerHit { get { return Instance.dmgperhit; } }
        public static NamedSprite DmgPerSec { get { return Instance.dmgpersec; } }
        public static NamedSprite GemCost { get { return Instance.gemcost; } }
        public static NamedSprite GemsCapacity { get { return Instance.gemscapacity; } }
        public static NamedSprite GemsPerDay { get { return Instance.gemsperday; } }
        public static NamedSprite GemsStorage { get { return Instance.gemsstorage; } }
        public static NamedSprite GoldCapacity { get { return Instance.goldcapacity; } }
        public static NamedSprite GoldCost { get { return Instance.goldcost; } }
        public static NamedSprite GoldPerHour { get { return Instance.goldperhour; } }
        public static NamedSprite GoldStorage { get { return Instance.goldstorage; } }
        public static NamedSprite Health { get { return Instance.health; } }
        public static NamedSprite MojoCost { get { return Instance.mojocost; } }
        public static NamedSprite SupplyCapacity { get { return Instance.supplycapacity; } }
        public static NamedSprite SupplyPerHour { get { return Instance.supplyperhour; } }
        public static NamedSprite SupplyStorage { get { return Instance.supplystorage; } }

        protected override void Initialize() { }

        /// <summary>
        /// Matches by exact, case-sensitive Name equality and rejects null entries.
        /// </summary>
        public static NamedSprite FindByName(string name) {
            return Items.FindFirstOrDefault(delegate(NamedSprite desc) { return desc != null && desc.Name == name; });
        }

        public static List<NamedSprite> FindByNames(params string[] names) {
            // Returns null, not an empty list, when names is null or empty.
            if (names == null || names.Length == 0) return null;
            // Kept items appear in items order; for example, names {"health","damage"} against
            // items [damage, cooldown, health] yields [damage, health].
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }

        public static List<NamedSprite> FindByNames(List<string> names) {
            // Follows the same null-on-empty rule and filtering as the array overload.
            if (names == null || names.Count == 0) return null;
            return Items.FindAll(desc => desc != null && names.Contains(desc.Name));
        }
    }
}
