/*
 * Looks up unit rules and their per-level data from the shared rule tables, and derives costs,
 * recharge times, abilities and icon names from them. Name and upgrade-rule overloads funnel into
 * GetRule(string), which logs an error on an empty name, and then into one of two private level
 * resolvers. LevelRule takes an explicit 1-based level, while GetCurrentUnitLevelRule reads a
 * player unit's current upgrade level from Upgrades.Instance. Both clamp to the unit's level list,
 * and callers fall back to fixed defaults when no level rule is found.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor
{
    public class UnitService : AbstractEntityService<UnitService, UnitRule>
    {
        /// <summary>
        /// Holds the player-side selectable units that Upgrades reports as unlocked. The LINQ query
        /// is deferred, so it runs again against the current rules and unlock state on every
        /// enumeration.
        /// </summary>
        public static IEnumerable<UnitRule> SelectableTrolls
        {
            get
            {
                return Rules.Units.Values
                    .Where(IsSelectableTroll)
                    .Where(Upgrades.IsUnlocked);
            }
        }
        
        /// <summary>
        /// Returns an empty string rather than null when no unit matches the upgrade's entity name.
        /// The rule argument itself must not be null.
        /// </summary>
        public static string GetIconName(UpgradeRule rule)
        {
            UnitRule unit = GetRule(rule.UpgradedEntityName);

            return unit != null ? unit.IconName : string.Empty;
        }

        public static string GetOfferIconName(UpgradeRule rule)
        {
            UnitRule unit = GetRule(rule.UpgradedEntityName);

            return unit != null ? unit.OfferIconName : string.Empty;
        }

        static bool IsSelectableTroll(UnitRule unitRule)
        {
            return unitRule.Selectable && unitRule.Side == TrollsModel.Rules.UnitSide.Player;
        }

        static bool IsUnit(Upgrade upgrade)
        {
            UpgradeRule upgradeRule = Rules.Upgrades.TryGetValue(upgrade.UpgradeName);

            return upgradeRule.Type == UpgradeType.Unit;
        }

        public static AbilityRule GetAbility(string unitName, string abilityTag, int level)
        {
            AbilityRule abilityRule = null;
            // An empty tag logs a warning and yields null, unlike the not-found case below.
            if (string.IsNullOrEmpty(abilityTag))
            {
                Log.WarnNullRef("Rules", "abilityTag", null);
                return null;
            }

            UnitLevelRule unitLevelRule = LevelRule(unitName, level);
            if (unitLevelRule != null && unitLevelRule.Abilities != null)
            {
                abilityRule = unitLevelRule.Abilities.TryGetValue(abilityTag);
            }

            if (abilityRule != null)
            {
                return abilityRule;
            }

            // When no ability with this tag exists at the resolved level, a new default rule is
            // built on each call, so a non-empty tag never yields null.
            abilityRule = new AbilityRule
            {
                CastTime = 2,
                ChargeUp = 0.5f,
                Cooldown = 1,
                Duration = 0.5f,
                MultiAction = 1
            };

            return abilityRule;
        }

        public static int GetRechargeTime(string unitName)
        {
            UnitLevelRule levelRule = GetCurrentUnitLevelRule(unitName);
            if (levelRule != null)
            {
                return levelRule.RechargeTime;
            }
            return 1;
        }

        public static int GetInitialRechargeTime(string unitName)
        {
            // The debug fast-recharge setting overrides every rule and removes the initial wait.
            if (DebugSettings.Instance.FastRecharge)
            {
                return 0;
            }

            UnitLevelRule levelRule = GetCurrentUnitLevelRule(unitName);

            if (levelRule != null)
            {
                return levelRule.InitialRechargeTime;
            }
            return 0;
        }

        public static UnitRule GetRule(UpgradeRule upgradeRule)
        {
            if (upgradeRule == null)
            {
                Log.ErrorNullRef("UnitService", "UpgradeRule", null);
                return null;
            }

            return GetRule(upgradeRule.UpgradedEntityName);
        }

        public static UnitRule GetRule(string unitName)
        {
            if (string.IsNullOrEmpty(unitName))
            {
                Log.ErrorNullRef("UnitService", "unitName", null);
                return null;
            }

            return Rules.Units.TryGetValue(unitName);
        }

        /// <summary>
        /// For player units the index is the upgrade level minus one, so upgrade level 0 gives -1
        /// and returns null; units on other sides always use the first level. Higher levels are
        /// clamped: upgrade level 5 on a unit with 3 levels gives index 4, clamped to 2.
        /// </summary>
        static UnitLevelRule GetCurrentUnitLevelRule(UnitRule unit)
        {
            if (unit == null)
            {
                Log.WarnNullRef("Unit", "unit", null);
                return null;
            }

            if (unit.Levels == null)
            {
                return null;
            }

            if (unit.Levels.Count == 0)
            {
                return null;
            }

            int levelIndex = 0;
            if (unit.Side == TrollsModel.Rules.UnitSide.Player)
            {
                levelIndex = Upgrades.Instance.UpgradeLevel(unit.Name) - 1;
            }
            if (levelIndex < 0)
            {
                return null;
            }

            int lastLevel = unit.Levels.Count - 1;

            int constrainedLevel = Mathf.Clamp(levelIndex, 0, lastLevel);

            return unit.Levels[constrainedLevel];
        }

        public static UnitLevelRule GetCurrentUnitLevelRule(string unitName)
        {
            UnitRule unit = GetRule(unitName);

            return GetCurrentUnitLevelRule(unit);
        }

        public static UnitLevelRule LevelRule(Upgrade upgrade)
        {
            return LevelRule(upgrade.Rule, upgrade.Level);
        }

        public static UnitLevelRule LevelRule(UpgradeRule upgradeRule, int level)
        {
            UnitRule unitRule = GetRule(upgradeRule);

            return LevelRule(unitRule, level);
        }

        public static UnitLevelRule LevelRule(string unitName, int level)
        {
            UnitRule unit = GetRule(unitName);

            return LevelRule(unit, level);
        }

        /// <summary>
        /// Converts the 1-based level to an index and clamps it at both ends, so level 0 or below
        /// maps to the first entry and, with 3 levels, level 7 maps to index 2. Unlike
        /// GetCurrentUnitLevelRule, it never returns null for a unit that has levels.
        /// </summary>
        static UnitLevelRule LevelRule(UnitRule unit, int level)
        {
            if (unit == null)
            {
                return null;
            }

            if (unit.Levels == null)
            {
                return null;
            }

            if (unit.Levels.Count == 0)
            {
                return null;
            }

            int levelIndex = level - 1;
            int constrainedLevel = Mathf.Clamp(levelIndex, 0, unit.Levels.Count - 1);

            return unit.Levels[constrainedLevel];
        }

        public static int GetCost(UpgradeRule rule)
        {
            return GetCost(rule.UpgradedEntityName);
        }

        /// <summary>
        /// Gives the mojo cost at the unit's current level, or 0 when the unit or its level data is
        /// missing.
        /// </summary>
        public static int GetCost(string unit)
        {
            UnitLevelRule unitLevelRule = GetCurrentUnitLevelRule(unit);
            if (unitLevelRule == null)
            {
                return 0;
            }

            return unitLevelRule.MojoCost;
        }

        /// <summary>
        /// Matches the Comparison&lt;UnitRule&gt; shape, so it can be passed to List.Sort; the
        /// ordering itself comes from PlayerEntityService.
        /// </summary>
        public static int Sort(UnitRule x, UnitRule y)
        {
            return PlayerEntityService.SortOrder(x, y);
        }

        public override IEnumerable<UnitRule> All()
        {
            return Rules.Units.Values;
        }

        protected override UpgradeType Type()
        {
            return UpgradeType.Unit;
        }
    }
}
