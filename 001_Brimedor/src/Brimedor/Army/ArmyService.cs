/*
 * Resolves the player's saved army for the current level and edits it slot by slot.
 * FindCurrentArmyData looks up the saved ArmyData by the level's army rule name, falls back to the
 * default army, and creates the entry when it is missing. FindRule turns a slot's entity name into
 * an UpgradeRule. Select swaps or writes names in the saved lists, raises ArmySelectionChanged for
 * each changed slot and marks progress dirty. Size limits come from the level's ArmyRule.
 */
using System;
using System.Collections.Generic;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Army
{
    public class ArmyService : ServiceSingleton<ArmyService>
    {
        #region Events

        /// <summary>
        /// Raised with the upgrade type and slot index for each slot that Select changes.
        /// </summary>
        public static event Action<UpgradeType, int> ArmySelectionChanged;

        #endregion

        #region Properties

        public static ArmyRule FindCurrentArmyRule
        {
            get
            {
                if (!Stage.HasInstance())
                {
                    return null;
                }
                if (Stage.Instance.GeneratedLevel == null)
                {
                    return null;
                }

                return Stage.Instance.GeneratedLevel.Army;
            }
        }

        public static ArmyData FindCurrentArmyData
        {
            get
            {
                if (!Stage.HasInstance())
                {
                    return null;
                }
                if (Stage.Instance.GeneratedLevel == null)
                {
                    return null;
                }

                var level = Stage.Instance.GeneratedLevel;

                // A level without its own army uses the default army's name, so all such levels
                // share one saved entry. When no entry matches, reading this property adds one to
                // GameProgress.
                var selection = level.Army ?? Rules.Army.Default;
                var selectionName = selection.Name;

                ArmyData army = GameProgress.Instance.Armies.Find(data => data.Name.Equals(selectionName));
                if (army == null)
                {
                    army = GameProgress.Instance.AddArmy(selection);
                }

                return army;
            }
        }

        #endregion

        #region

        public static UpgradeRule FindRule(UpgradeType entityType, int index)
        {
            ArmyData army = FindCurrentArmyData;
            if (army == null)
            {
                return null;
            }

            // An empty slot has no name and returns null without logging; a name missing from
            // Rules.Upgrades logs an error and also returns null.
            string entityName = army.GetEntityName(index, entityType);
            if (string.IsNullOrEmpty(entityName))
            {
                return null;
            }

            UpgradeRule rule = Rules.Upgrades.TryGetValue(entityName);
            if (rule == null)
            {
                Log.ErrorNullRef("ArmyService", "EntityName=" + entityName);
            }

            return rule;
        }

        #endregion

        public void Select(int slotIndex, UpgradeRule rule, UpgradeType type)
        {
            var army = FindCurrentArmyData;
            // If the rule already sits in the target slot, nothing changes and progress is not
            // marked dirty.
            var ruleIndex = army.GetRuleIndex(rule);
            if (slotIndex == ruleIndex)
            {
                return;
            }

            var selection = GetSelection(army, type);
            // When the rule is already elsewhere in the list, the two entries swap. With Units [A,
            // B, C], putting C into slot 0 moves A to slot 2 and then writes C to slot 0, giving
            // [C, B, A] with one event per slot. If ruleIndex is out of range, only the target
            // slot is overwritten.
            if (ruleIndex >= 0 && ruleIndex < selection.Count)
            {
                selection[ruleIndex] = selection[slotIndex];
                FireArmySelectionChanged(type, ruleIndex);
            }

            if (slotIndex >= 0 && slotIndex < selection.Count)
            {
                selection[slotIndex] = rule.UpgradedEntityName;
                FireArmySelectionChanged(type, slotIndex);
            }

            GameProgress.Instance.SetDirty();
        }

        private static List<string> GetSelection(ArmyData army, UpgradeType type)
        {
            switch (type)
            {
                case UpgradeType.Spell:
                    return army.Spells;

                case UpgradeType.Ultimate:
                    return army.Ultimates;

                // Every type other than Spell and Ultimate uses the unit list.
                default:
                    return army.Units;
            }
        }

        private void FireArmySelectionChanged(UpgradeType type, int index)
        {
            if (ArmySelectionChanged != null)
            {
                ArmySelectionChanged(type, index);
            }
        }

        public static int GetCurrentArmySize(UpgradeType entityType)
        {
            ArmyData army = FindCurrentArmyData;
            if (army == null)
            {
                return 0;
            }

            var armyRule = FindCurrentArmyRule;
            int maxArmySize = MaxArmySize(armyRule, entityType);

            var selection = GetSelection(army, entityType);
            // Counts non-empty names and clamps the count to the limit: [A, empty, C] with a limit
            // of 1 gives 1.
            return selection != null ? Mathf.Clamp(selection.CountAll(entity => !string.IsNullOrEmpty(entity)), 0, maxArmySize) : 0;
        }

        public static int GetMaxArmySize(UpgradeType entityType)
        {
            // Unlike FindCurrentArmyData, this does not fall back to the default army, so a level
            // without an army rule gives 0.
            ArmyRule selectedArmy = Stage.HasInstance() && Stage.Instance.GeneratedLevel != null ? Stage.Instance.GeneratedLevel.Army : null;
            return MaxArmySize(selectedArmy, entityType);
        }

        private static int MaxArmySize(ArmyRule army, UpgradeType entityType)
        {
            // A null rule or an unhandled type gives a limit of 0.
            if (army == null)
            {
                return 0;
            }

            switch (entityType)
            {
                case UpgradeType.Unit:
                    return army.MaxUnits;

                case UpgradeType.Spell:
                    return army.MaxSpells;

                case UpgradeType.Ultimate:
                    return army.MaxUltimates;
            }

            return 0;
        }

        public static void DebugReset()
        {
            // All saved armies are dropped. The next FindCurrentArmyData recreates one, and an
            // existing ArmySelection is rebuilt right away.
            GameProgress.Instance.Data.Armies = new List<ArmyData>();
            GameProgress.Instance.SetDirty();

            if (ArmySelection.HasInstance())
            {
                ArmySelection.Instance.UpdateLayout();
            }
        }
    }
}
