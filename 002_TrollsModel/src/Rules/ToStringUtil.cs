/*
 * Builds debug strings for rule objects by testing which rule interfaces an object implements and
 * appending one Key=value part per match, in a fixed order from Name through Upgrades. Rule
 * classes call ToString(this) from their own overrides. Their output therefore depends only on the
 * interfaces they declare, not on their other fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TrollsModel.Rules
{
    public static class ToStringUtil
    {
        /// <summary>
        /// Each check is independent, so an object matching several interfaces gets several parts.
        /// For example, an UpgradeUnlockRule with Level 2 and UpgradeName "Wall" becomes "{ Level=2
        /// UpgradeName=Wall}", because ILevel is tested before IUpgradeName. A non-null append is
        /// added after a space, just before the closing brace.
        /// </summary>
        public static string ToString(object rule, string append = null)
        {
            var sb = new StringBuilder("{");
            var namedRule = rule as INamedRule;
            if (namedRule != null)
            {
                AppendObject("Name", namedRule.Name, sb);
            }
            var localNameRule = rule as ILocalizedName;
            if (localNameRule != null)
            {
                AppendObject("NameLocalizationKey", localNameRule.NameLocalizationKey, sb);
            }
            var localDescRule = rule as ILocalizedDesc;
            if (localDescRule != null)
            {
                AppendObject("DescLocalizationKey", localDescRule.DescLocalizationKey, sb);
            }
            var levelRule = rule as ILevel;
            if (levelRule != null)
            {
                AppendObject("Level", levelRule.Level, sb);
            }
            var upgradeName = rule as IUpgradeName;
            if (upgradeName != null)
            {
                AppendObject("UpgradeName", upgradeName.UpgradeName, sb);
            }
            var indexedRule = rule as IIndexedRule;
            if (indexedRule != null)
            {
                AppendObject("Index", indexedRule.Index, sb);
            }
            var sortOrder = rule as ISortOrder;
            if (sortOrder != null)
            {
                AppendObject("SortOrder", sortOrder.SortOrder, sb);
            }
            var chanceRule = rule as IChanceRule;
            if (chanceRule != null)
            {
                AppendObject("Chance", chanceRule.Chance, sb);
            }
            var timedRule = rule as ITimedRule;
            if (timedRule != null)
            {
                AppendObject("Delay", timedRule.Delay, sb);
            }
            var typedRule = rule as ITypedRule;
            if (typedRule != null)
            {
                AppendObject("Type", typedRule.Type, sb);
            }
            var playerEntityRule = rule as IPlayerEntityRule;
            if (playerEntityRule != null)
            {
                sb.Append("PlayerEntity=[ ");
                // MojoCost is printed under the label FoodCost. All four values sit inside
                // "PlayerEntity=[ ... ]".
                AppendObject("FoodCost", playerEntityRule.MojoCost, sb);
                AppendObject("GemCost", playerEntityRule.GemCost, sb);
                AppendObject("RechargeTime", playerEntityRule.RechargeTime, sb);
                AppendObject("InitialRechargeTime", playerEntityRule.InitialRechargeTime, sb);
                sb.Append(" ]");
            }
            var targetingRule = rule as ITargetingRule;
            if (targetingRule != null)
            {
                AppendObject("Targeting", targetingRule.Targeting, sb);
            }
            var upgradeUnlockRule = rule as ILevelUpgradeRule;
            if (upgradeUnlockRule != null)
            {
                AppendList("Upgrades", upgradeUnlockRule.Upgrades, sb);
            }
            if (append != null)
            {
                sb.Append(" ");
                sb.Append(append);
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Writes " name=value". StringBuilder.Append with a null object appends nothing, so a null
        /// value shows as "name=" with nothing after it.
        /// </summary>
        private static void AppendObject(string name, object obj, StringBuilder sb)
        {
            sb.Append(" ");
            sb.Append(name);
            sb.Append("=");
            sb.Append(obj);
        }


        /// <summary>
        /// Writes "  name=[a b c]" followed by a line break. A null list prints "null", and an
        /// empty one prints "[]". Each item is written with its own ToString.
        /// </summary>
        public static void AppendList<T>(string name, List<T> list, StringBuilder sb)
        {
            sb.Append("  ");
            sb.Append(name);
            sb.Append("=[");
            if (list != null)
            {
                foreach (var x in list)
                {
                    sb.Append(x).Append(" ");
                }
                if (list.Count > 0)
                {
                    // Removes the space left after the last item. The guard is needed because an
                    // empty list added no trailing space.
                    sb.Length = sb.Length - 1;
                }
            }
            else
            {
                sb.Append("null");
            }
            sb.AppendLine("]");
        }
    }
}
