using System.Collections.Generic;
using TrollsModel.Rules;
using UnityEngine;
using System;

namespace Brimedor
{
	/// <summary>
	/// Service for spell related operations
	/// </summary>
	public class SpellService : AbstractEntityService<SpellService, SpellRule>
	{
		/// <summary>
		/// Current spell effect source prototype.
		/// </summary>
		public static readonly SpellEffectSource Source = new SpellEffectSource (Vector2.zero);

		/// <summary>
		/// Current spell effect target prototype.
		/// </summary>
		public static readonly PositionEffectTarget Target = new PositionEffectTarget (Vector2.zero);

		/// <summary>
		/// Gets the current spell rule.
		/// </summary>
		/// <returns>The current spell level rule.</returns>
		/// <param name="spellName">Spell name.</param>
		public static SpellLevelRule GetCurrentSpellLevelRule(string spellName)
		{
			// Returns null when the player has no upgrade entry for this spell, so every caller
			// must handle a null level rule.
			Upgrade spellUpgrade = Singleton<Upgrades>.Instance.Upgrade(spellName);
			if (spellUpgrade == null) {
				Log.WarnNullRef("Rules", "Upgrade '" + spellName + "' not found in upgrade rules.", null);
				return null;
			}
			int spellLevel = spellUpgrade.Level;
			
			SpellRule spell = Rules.Spells.TryGetValue(spellName);
			if (spell == null) {
				Log.WarnNullRef("Rules", "Spell '" + spellName + "' not found in spell rules.", null);
				return null;
			}
			if (spell.Levels == null || spell.Levels.Count == 0) {
				Log.WarnNullRef("Rules", "Spell '" + spellName + "' has no Levels in spell rules.", null);
				return null;	
			}
			// Levels are 1-based and clamped into the list, e.g. level 0 gives index 0 and level 7
			// with 3 entries gives index 2.
			int index = Mathf.Clamp(spellLevel - 1, 0, spell.Levels.Count-1);
			return spell.Levels[index];
		}

		/// <summary>
		/// Unlike the other lookups this is an instance method; a missing spell or level costs 0
		/// gems.
		/// </summary>
		public int GemCost(string spellName)
		{
			SpellLevelRule spellLevelRule = GetCurrentSpellLevelRule(spellName);
			return spellLevelRule == null ? 0 : spellLevelRule.GemCost;
		}

		/// <summary>
		/// Gets the rule of the spell represented by the upgrade rule.
		/// </summary>
		/// <returns>The rule.</returns>
		/// <param name="upgradeRule">Upgrade rule.</param>
		public static SpellRule GetRule(UpgradeRule upgradeRule)
		{
			return GetRule(upgradeRule.UpgradedEntityName);
		}

		/// <summary>
		/// Gets the rule for the specified spell in the rule data.
		/// </summary>
		/// <returns>The rule for the spell.</returns>
		/// <param name="spellName">Spell name.</param>
		public static SpellRule GetRule(string spellName)
		{
			return Rules.Spells.TryGetValue(spellName);
		}

		/// <summary>
		/// Gets the recharge time of the specified spell.
		/// </summary>
		/// <returns>The recharge time.</returns>
		/// <param name="spellName">Spell name.</param>
		public static int GetRechargeTime(string spellName)
		{
			SpellLevelRule levelRule = GetCurrentSpellLevelRule(spellName);
			if(levelRule != null)
				return levelRule.RechargeTime;

			// Falls back to 1 rather than 0 when the spell has no level rule.
			return 1;
		}

		/// <summary>
		/// Gets the initial recharge time of the specified spell.
		/// </summary>
		/// <returns>The initial recharge time.</returns>
		/// <param name="spellName">Spell name.</param>
		public static int GetInitialRechargeTime(string spellName){
			// The debug fast-recharge setting makes every spell available at once, before any rule
			// lookup.
			if (Singleton<DebugSettings>.Instance.FastRecharge) {
				return 0;
			}

			SpellLevelRule levelRule = GetCurrentSpellLevelRule(spellName);
			if(levelRule != null)
				return levelRule.InitialRechargeTime;
			
			// A missing rule means no initial recharge.
			return 0;
		}

		/// <summary>
		/// Gets the cost of the specified spell.
		/// </summary>
		/// <returns>The cost.</returns>
		/// <param name="rule">Upgrade rule of the spell.</param>
		public static int GetCost(UpgradeRule rule)
		{
			SpellLevelRule levelRule = GetCurrentSpellLevelRule(rule.UpgradedEntityName);
			if(levelRule == null)
				return 0;
			
			return levelRule.GemCost;
		}

		/// <summary>
		/// Gets the icon name of the specified spell.
		/// </summary>
		/// <returns>The icon name.</returns>
		/// <param name="rule">Upgrade rule of the spell.</param>
		public static string GetIconName(UpgradeRule rule)
		{
			// Unknown spells give an empty icon name, never null.
			SpellRule ruleOfEntity = GetRule(rule.UpgradedEntityName);
			return ruleOfEntity == null ? String.Empty : ruleOfEntity.IconName;
		}

		/// <summary>
		/// Gets the offer icon name of the specified spell.
		/// </summary>
		/// <returns>The offer icon name.</returns>
		/// <param name="rule">Upgrade rule of the spell.</param>
		public static string GetOfferIconName(UpgradeRule rule)
		{
			SpellRule ruleOfEntity = GetRule(rule.UpgradedEntityName);
			return ruleOfEntity == null ? String.Empty : ruleOfEntity.OfferIconName;
		}

		/// <summary>
		/// Compares two <see cref="SpellRule"/> objects and determines
		/// their relative sorting order.
		/// </summary>
		/// <returns>-1 if x comes before y; 1 if x comes after y; 0 if their order
		/// is deterministically unknown or if x and y denote the same Unit.</returns>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		public static int Sort(TrollsModel.Rules.SpellRule x, TrollsModel.Rules.SpellRule y)
		{
			return PlayerEntityService.SortOrder(x, y);
		}

		/// <summary>
		/// Gets the spell level rule of the specified upgrade.
		/// </summary>
		/// <returns>The level rule.</returns>
		/// <param name="upgrade">Upgrade.</param>
		public static SpellLevelRule LevelRule(Upgrade upgrade)
		{
			return LevelRule(upgrade.Rule, upgrade.Level);
		}

		/// <summary>
		/// Gets the spell level rule of the specified spell
		/// for the particular level.
		/// </summary>
		/// <returns>The level rule.</returns>
		/// <param name="upgradeRule">Upgrade rule of the spell.</param>
		/// <param name="level">Spell level.</param>
		public static SpellLevelRule LevelRule(UpgradeRule upgradeRule, int level)
		{
			SpellRule spell = GetRule(upgradeRule);
			return LevelRule(spell, level);
		}

		/// <summary>
		/// Gets the spell level rule of the specified spell
		/// for the particular level.
		/// </summary>
		/// <returns>The level rule.</returns>
		/// <param name="spellName">Spell rule name.</param>
		/// <param name="level">Spell level.</param>
		public static SpellLevelRule LevelRule(string spellName, int level)
		{
			SpellRule spell = GetRule(spellName);
			return LevelRule(spell, level);
		}

		/// <summary>
		/// Gets the spell level rule of the specified spell
		/// for the particular level.
		/// </summary>
		/// <returns>The level rule.</returns>
		/// <param name="spell">Spell rule.</param>
		/// <param name="level">Spell level.</param>
		public static SpellLevelRule LevelRule(SpellRule spell, int level)
		{
			if(spell == null)
				return null;
			// Unlike GetCurrentSpellLevelRule, a null Levels list is not checked here.
			if (spell.Levels.Count == 0) {
				return null;
			}
			int index = level - 1;
			// Same 1-based clamping as GetCurrentSpellLevelRule, so out-of-range levels pick the
			// first or last entry.
			index = Mathf.Clamp(index, 0, spell.Levels.Count - 1);
			return spell.Levels[index];
		}

		public override IEnumerable<SpellRule> All ()
		{
			return Rules.Spells.Values;
		}

		protected override UpgradeType Type ()
		{
			return UpgradeType.Spell;
		}
	}
}
