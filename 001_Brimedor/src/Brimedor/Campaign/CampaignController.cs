/*
 * Manages the level buttons of one campaign chapter. UpdateLayout stores the campaign and chapter
 * and swaps in a pooled settings object. CreateButton takes pooled buttons whose prefab depends on
 * the level's content type, and UpdateButtonPositions spreads them evenly along a spline.
 * RemoveButtons returns each button to the pool it came from, and a debug overlay, when present,
 * mirrors chapter changes, button creation and removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using TrollsModel.Rules;

using UnityEngine;

namespace Brimedor.Campaign
{
	public class CampaignController : Singleton<CampaignController>
	{
		[SerializeField] private GameObject levelButtonPrefab;
		[SerializeField] private GameObject specialButtonPrefab;
		[SerializeField] private GameObject bossButtonPrefab;
		[NonSerialized] private CampaignRule campaignRule;

		[NonSerialized] private CampaignChapterRule campaignChapter;
		[SerializeField] private Transform parent;

		/// <summary>
		/// Each button is stored with its content type so that RemoveButtons can return it to the
		/// pool of the matching prefab.
		/// </summary>
		private readonly List<KeyValuePair<LevelContentType, LevelButton>> stageButtons = new List<KeyValuePair<LevelContentType, LevelButton>>();

		public Transform Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public CampaignRule CampaignRule
		{
			get { return campaignRule; }
		}

		public CampaignSettings Settings { get; private set; }

		public CampaignChapterRule CampaignChapter
		{
			get { return campaignChapter; }
		}
		
		public void UpdateLayout(CampaignRule campaign, CampaignChapterRule chapter)
		{
			campaignRule = campaign;
			campaignChapter = chapter;

			UpdateCampaignSettings();
			if (DebugCampaignOverlay.HasInstance())
			{
				DebugCampaignOverlay.Instance.UpdateChapter(this.CampaignChapter);
			}
		}

		/// <summary>
		/// The previous settings object is returned to the pool before a new one is fetched for the
		/// current campaign.
		/// </summary>
		private void UpdateCampaignSettings()
		{
			if (Settings != null)
			{
				Put(Settings);
			}
			Settings = PoolService.Get(CampaignRule, Parent);
			Settings.UpdateChapter(CampaignChapter);
		}

		public void RemoveButtons()
		{
			if (stageButtons == null || stageButtons.Count == 0)
			{
				return;
			}
			
			for (int i = 0; i < stageButtons.Count; ++i)
			{
				var pair = stageButtons[i];
				var type = pair.Key;
				var levelButton = pair.Value;
				
				if (levelButton == null)
				{
					continue;
				}

				PoolService.Put(GetButtonPrefab(type), levelButton.GameObject);
			}

			stageButtons.Clear();
			
			if (DebugCampaignOverlay.HasInstance())
			{
				DebugCampaignOverlay.Instance.RemoveButtons();
			}
		}

		public void CreateButton(Levels.Level level, Transform buttonParent)
		{
			var type = level.LevelRule.ContentType;
			var prefab = Singleton<CampaignController>.Instance.GetButtonPrefab(type);
			var newButton = PoolService.Get<LevelButton>(prefab, buttonParent);
			newButton.Level = level;
			stageButtons.Add(new KeyValuePair<LevelContentType, LevelButton>(type, newButton));
			
			if (DebugCampaignOverlay.HasInstance())
			{
				DebugCampaignOverlay.Instance.CreateButton(newButton);
			}
		}

		/// <summary>
		/// Special and Boss levels get their own prefabs; every other content type uses the normal
		/// level prefab.
		/// </summary>
		private GameObject GetButtonPrefab(LevelContentType type)
		{
			GameObject prefab = null;
			switch (type)
			{
				case LevelContentType.Special:
					prefab = specialButtonPrefab;
					break;
				case LevelContentType.Boss:
					prefab = bossButtonPrefab;
					break;
				default:
					prefab = levelButtonPrefab;
					break;
			}
			return prefab;
		}

		private void Put(CampaignSettings settings)
		{
			PoolService.Put(settings);
		}

		/// <summary>
		/// Only the first button whose level name matches shows the tutorial; if no name matches,
		/// nothing happens.
		/// </summary>
		public void ShowTutorialAtStage(string levelName, TrollsModel.TutorialRules.TutorialActionRule rule, string textKey)
		{
			for (int i = 0; i < stageButtons.Count; ++i)
			{
				if (stageButtons[i].Value.Level.LevelRule.Name == levelName)
				{
					stageButtons[i].Value.ShowTutorial(null, rule, textKey);
					break;
				}
			}
		}

		public IEnumerator UpdateButtonPositions(List<Levels.Level> chapterProgress, RageSpline rageSpline)
		{
			int totalButtons = stageButtons.Count - 1;
			// A spline start at the world origin is treated as not yet positioned, so the
			// coroutine waits one frame before sampling.
			if (rageSpline.GetPositionWorldSpace(0) == Vector3.zero)
			{
				//let Unity fix the world coords.
				yield return null;
			}

			for (int levelIndex = 0; levelIndex < stageButtons.Count; ++levelIndex)
			{
				// Buttons are spaced evenly from 0 to 1 along the spline. With 5 buttons
				// totalButtons is 4, giving 0, 0.25, 0.5, 0.75 and 1, and a single button is
				// placed at 1.
				float splinePosition = 1;
				if (totalButtons > 0)
				{
					splinePosition = levelIndex / ((float)totalButtons);
				}
				var position = rageSpline.GetPositionWorldSpace(splinePosition);
				var button = stageButtons[levelIndex];
				button.Value.UpdateLayout(position, levelIndex);
			}
		}
	}
}
