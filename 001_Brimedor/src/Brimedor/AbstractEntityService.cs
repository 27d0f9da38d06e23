/*
 * Relates a service's own rules (TRule) to upgrade rules and upgrades. Subclasses supply the
 * entity list through All() and the upgrade category through Type(). Every query starts either
 * from All() or from the global Rules.Upgrades table. It then filters by that category and by the
 * unlock state kept in the Upgrades singleton. An entity rule and an upgrade rule are paired by
 * comparing rule.Name with UpgradedEntityName. Most queries are lazy LINQ and run again on each
 * enumeration; SelectableUpgrades is the exception and builds a list.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;

namespace Brimedor
{
	public abstract class AbstractEntityService<TService, TRule> : ServiceSingleton<TService> where TService : class where TRule : INamedRule, ISelectable
	{
		public IEnumerable<Upgrade> UnlockedUpgrades
		{
			get
			{
				// Keeps an available upgrade only if the upgrade rule found by its UpgradeName
				// exists and has exactly this service's type.
				return Singleton<Upgrades>.Instance.AvailableUpgrades.Where<Upgrade>(new System.Func<Upgrade, bool>(this.Is));
			}
		}
		public IEnumerable<Upgrade> SelectableUpgrades
		{
			get
			{
				var list = new List<Upgrade>();
				using (var enumerator = this.SelectableUpgradeRules.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						// Builds one upgrade per selectable upgrade rule, resolved through the
						// Upgrades singleton, in the order the rules are enumerated.
						list.Add(Singleton<Upgrades>.Instance.Upgrade(enumerator.Current));
					}
				}
				return list;
			}
		}
		public IEnumerable<UpgradeRule> AllUpgradeRules
		{
			get
			{
				return AbstractEntityService<TService, TRule>.AllOfType(this.Type());
			}
		}
		public int Count
		{
			get
			{
				return this.All().Count<TRule>();
			}
		}
		public IEnumerable<UpgradeRule> UnlockedUpgradeRules
		{
			get
			{
				return AbstractEntityService<TService, TRule>.UnlockedOfType(this.Type());
			}
		}
		public IEnumerable<UpgradeRule> SelectableUpgradeRules
		{
			get
			{
				return this.UnlockedUpgradeRules.Where(new System.Func<UpgradeRule, bool>(this.IsSelectable));
			}
		}
		public IEnumerable<Upgrade> UpgradeableUpgrades
		{
			get
			{
				return this.SelectableUpgrades.Where(new System.Func<Upgrade, bool>(Singleton<Upgrades>.Instance.CanUpgrade));
			}
		}
		public UpgradeRule UpgradeRule(INamedRule entityName)
		{
			return this.UpgradeRule(entityName.Name);
		}
		public UpgradeRule UpgradeRule(string entityName)
		{
			// Takes the first upgrade rule that targets the named entity, or null when none does.
			return this.AllUpgradeRules.FirstOrDefault((UpgradeRule rule) => {
				return rule.UpgradedEntityName == entityName;
			});
		}
		public IEnumerable<TRule> Selectable
		{
			get
			{
				// Runs IsUnlocked for each selectable rule, and each of those calls scans the
				// upgrade rules again by name.
				return this.All().Where(new System.Func<TRule, bool>(this.IsSelectable)).Where(new System.Func<TRule, bool>(this.IsUnlocked));
			}
		}
		public int SelectableCount
		{
			get
			{
				return this.All().Where(new System.Func<TRule, bool>(this.IsSelectable)).Count(new System.Func<TRule, bool>(this.IsUnlocked));
			}
		}
		public IEnumerable<TRule> Unlocked
		{
			get
			{
				return this.All().Where(new System.Func<TRule, bool>(this.IsUnlocked));
			}
		}
		public int UnlockedeCount
		{
			get
			{
				return this.All().Count(new System.Func<TRule, bool>(this.IsUnlocked));
			}
		}
		private bool IsUnlocked(TRule rule)
		{
			// The result is null when no upgrade rule targets this entity, and that value is
			// passed on unchanged.
			var upgradeRule = this.UpgradeRule(rule.Name);
			return Singleton<Upgrades>.Instance.IsUnlocked(upgradeRule);
		}
		public bool Exists(string ruleName)
		{
			return this.All().Any(rule => {
				return rule.Name == ruleName;
			});
		}
		public TRule Rule(UpgradeRule upgradeRule)
		{
			return this.All().FirstOrDefault(rule => {
				return rule.Name == upgradeRule.UpgradedEntityName;
			});
		}
		public bool IsSelectable(UpgradeRule upgradeRule)
		{
			var rule = this.Rule(upgradeRule);
			// Rule returns the default value when no entity carries the upgraded name, so that
			// case counts as not selectable.
			return rule != null && rule.Selectable;
		}
		private bool IsSelectable(TRule rule)
		{
			return rule.Selectable;
		}
		private bool Is(TRule rule)
		{
			return this.Is(Upgrades.UpgradeRule(rule.Name));
		}
		private bool Is(Upgrade upgrade)
		{
			return this.Is(Upgrades.UpgradeRule(upgrade.UpgradeName));
		}
		private bool Is(UpgradeRule upgradeRule)
		{
			// Uses exact equality on the type, whereas AllOfType accepts any overlapping flag.
			return upgradeRule != null && upgradeRule.Type == this.Type();
		}
		public abstract IEnumerable<TRule> All();
		protected abstract UpgradeType Type();
		private static IEnumerable<UpgradeRule> AllOfType(UpgradeType flag)
		{
			return Rules.Upgrades.Values.Where(rule => {
				// Uses a bitwise test, so a rule matches when it shares any flag with the
				// category. For example, a flag of A|B matches a rule of type B. Null entries are
				// skipped.
				return rule != null && (rule.Type & flag) != 0;
			});
		}
		private static IEnumerable<UpgradeRule> UnlockedOfType(UpgradeType flag)
		{
			return Rules.Upgrades.Values.Where(rule => {
				// Applies the same flag test as AllOfType and also requires the rule to be
				// unlocked.
				return rule != null && ((rule.Type & flag) != 0 && Singleton<Upgrades>.Instance.IsUnlocked(rule));
			});
		}
	}
}
