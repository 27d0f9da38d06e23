/*
 * Builds and animates a list of pooled stat rows for an upgrade at a given level. UpdateLayout
 * returns the old rows to the pool, hides the panel and creates new rows, which stay hidden until
 * Show or PlayOpenAnimation runs. Finish lets a caller cut animation waits short through
 * WaitForStatsFinishOrSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TrollsModel.Rules;

using UnityEngine;
using UnityEngine.UI;


namespace Brimedor.Village.UI
{
	[Serializable]
	public class StatsPanel
	{
		[SerializeField] private ContentPanel statsContent;
		[SerializeField] private CanvasGroup statsContentAlpha;

		[SerializeField] private GameObject statsPrefab;

		private readonly List<EntityStat> stats = new List<EntityStat>();

		public bool Finish { get; set; }

		public void UpdateLayout(UpgradeRule upgrade, int level, bool onlyShowDelta = false, bool showBonusValue = true)
		{
			// Finish is reset so that waits in a later PlayOpenAnimation run to their full length
			// again.
			Finish = false;

			PutStats();
			Hide();

			var currentUpgradeRule = PlayerEntityService.GetLevelRule(upgrade, level);
			if (currentUpgradeRule == null)
			{
				Log.ErrorNullRef("Skills", "Could not find level rule for " + upgrade.UpgradedEntityName + " (" + upgrade.Type + ") at level " + level);
				return;
			}

			CreateStats(currentUpgradeRule, level, onlyShowDelta, showBonusValue);
		}

		private void PutStats()
		{
			for (int i = 0; i < stats.Count; ++i)
			{
				var stat = stats[i];
				PoolService.Put(stat, stat.GameObject);
			}

			stats.Clear();
		}

		public void Show()
		{
			// An empty list leaves the panel transparent and inactive.
			statsContentAlpha.alpha = stats.Count > 0 ? 1 : 0;
			statsContent.SetActive(stats.Count > 0);

			for (int i = 0; i < stats.Count; ++i)
			{
				var stat = stats[i];
				stat.SetTrigger("Show");
			}
		}

		public void Hide()
		{
			statsContentAlpha.alpha = 0;
			statsContent.SetActive(false);
		}

		private void CreateStats(ILevelUpgradeRule currentUpgradeRule, int level, bool onlyShowDelta, bool showBonusValue)
		{
			if (currentUpgradeRule == null)
			{
				Log.WarnNullRef("Skills", "CurrentUpgrade");
				return;
			}

			var statRules = currentUpgradeRule.Stats;
			if (statRules == null)
			{
				Log.WarnNullRef("UpgradePanel", "currentUpgradeRule.Upgrades");
				return;
			}

			for (int i = 0; i < statRules.Count; ++i)
			{
				var statRule = statRules[i];

				// With onlyShowDelta, stats not flagged ShowDelta are dropped only above level 1;
				// at level 1 every stat is listed.
				if (onlyShowDelta && !statRule.ShowDelta && level > 1)
				{
					continue;
				}

				AddStat(statRule, showBonusValue);
			}
		}

		private void AddStat(LevelStatRule stat, bool showBonusValue)
		{
			var item = PoolService.Get<EntityStat>(statsPrefab, statsContent.Transform);
			item.UpdateLayout(stat, showBonusValue);
			stats.Add(item);
		}

		/// <summary>
		/// With the defaults and three stats, rows open 0.2 s apart, then after a further 1 s each
		/// row is revealed 0.1 s apart. Once Finish is true, the per-open waits are skipped and any
		/// remaining waits end at once.
		/// </summary>
		public IEnumerator PlayOpenAnimation(float delayBetweenOpen = 0.2f, float delayBeforeReveal = 1f, float revealDelay = 0.1f)
		{
			if (stats.Count > 0)
			{
				statsContentAlpha.alpha = 1;
				statsContent.SetActive(true);

				for (int i = 0; i < stats.Count; ++i)
				{
					var stat = stats[i];
					stat.SetTrigger("Open");

					if (Finish == false)
					{
						yield return new WaitForStatsFinishOrSeconds(delayBetweenOpen, this);
					}
				}

				yield return new WaitForStatsFinishOrSeconds(delayBeforeReveal, this);

				for (int i = 0; i < stats.Count; ++i)
				{
					stats[i].SetTrigger("Reveal");
					yield return new WaitForStatsFinishOrSeconds(revealDelay, this);
				}
			}
		}
	}
}
