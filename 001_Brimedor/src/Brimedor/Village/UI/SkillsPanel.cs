using System;
using System.Collections;
using System.Collections.Generic;

using TrollsModel.Rules;

using UnityEngine;


namespace Brimedor.Village.UI
{
	/// <summary>
	/// The skills of an upgrade at a level: unlocked ones as EntitySkill, the ones still locked at
	/// that level as DisabledEntitySkill.
	/// </summary>
	[Serializable]
	public class SkillsPanel
	{
		[SerializeField] private ContentPanel skillsContent;
		[SerializeField] private CanvasGroup skillsContentAlpha;

		[SerializeField] private GameObject skillPrefab;
		[SerializeField] private GameObject disabledSkillPrefab;

		private readonly List<BaseEntitySkill> skills = new List<BaseEntitySkill>();

		public bool Finish { get; set; }

		/// <summary>
		/// With onlyShowDelta, a skill unlocked before this level is listed only if it has a value
		/// that grows with the level.
		/// </summary>
		public void UpdateLayout(UpgradeRule upgrade, int level, bool onlyShowDelta)
		{
			Finish = false;
			PutSkills();
			Hide();

			var levelRule = PlayerEntityService.GetLevelRule(upgrade, level);
			if (levelRule == null || levelRule.Upgrades == null)
			{
				Log.WarnNullRef("Skills", "Upgrades of " + upgrade.Name + " at level " + level);
				return;
			}

			for (int i = 0; i < levelRule.Upgrades.Count; ++i)
			{
				var skill = levelRule.Upgrades[i];
				bool unlocked = level >= skill.UnlockLevel;
				if (onlyShowDelta && level > skill.UnlockLevel && !skill.Values.FindAny(value => value.ShowDelta))
				{
					continue;
				}

				var item = PoolService.Get<BaseEntitySkill>(unlocked ? skillPrefab : disabledSkillPrefab, skillsContent.Transform);
				item.UpdateLayout(skill, level);
				skills.Add(item);
			}
		}

		private void PutSkills()
		{
			for (int i = 0; i < skills.Count; ++i)
			{
				var skill = skills[i];
				PoolService.Put(skill is EntitySkill ? skillPrefab : disabledSkillPrefab, skill.GameObject);
			}

			skills.Clear();
		}

		public void Show()
		{
			skillsContentAlpha.alpha = skills.Count > 0 ? 1 : 0;
			skillsContent.SetActive(skills.Count > 0);

			for (int i = 0; i < skills.Count; ++i)
			{
				skills[i].SetTrigger("Show");
			}
		}

		public void Hide()
		{
			skillsContentAlpha.alpha = 0;
			skillsContent.SetActive(false);
		}

		/// <summary>
		/// Waits, then opens the skills one after another; setting Finish ends every wait.
		/// </summary>
		public IEnumerator PlayOpenAnimation(float delayBeforeOpen, float delayBetween)
		{
			if (skills.Count > 0)
			{
				skillsContentAlpha.alpha = 1;
				skillsContent.SetActive(true);

				yield return new WaitForFinishOrSeconds(delayBeforeOpen, this);

				for (int i = 0; i < skills.Count; ++i)
				{
					skills[i].SetTrigger("Open");
					yield return new WaitForFinishOrSeconds(delayBetween, this);
				}
			}
		}
	}
}
