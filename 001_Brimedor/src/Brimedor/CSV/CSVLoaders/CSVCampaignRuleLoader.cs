/*
 * Loads level and campaign rules from a CSV table. When the first sub-table is named as the
 * Campaign level type, the loader sets up the level rules, groups them into chapters of one
 * campaign, and links them before storing them. Any other level type goes to the base level
 * loader. Levels and the campaign are added to Rules only after LinkLevels succeeds, and the
 * campaign is built before that so that each level already carries its chapter name when it is
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;

namespace Brimedor.CSV.CSVLoaders
{
    public class CSVCampaignRuleLoader : CSVLevelRuleLoader
    {
      private const int MAX_ZERO_PREFIX = 3;

      public CSVCampaignRuleLoader()
		{
   
		}

		/// <summary>
		/// An update that returns false becomes a Failed result. Success reports both LevelRules
		/// and CampaignRules as loaded.
		/// </summary>
		protected override CSVLoadEventArgs OnCSVExportLoad(ICSVTable table, string name)
		{
		  if (!UpdateLevelRulesFromCSV(table, name))
		  {
		    return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.Failed, name);
		  }
		  return new CSVLoadEventArgs(CSVLoadEventArgs.LoadState.LoadedIntoRules, "LevelRules", "CampaignRules");
		}

		/// <summary>
		/// Rules.Levels must exist and the table must hold at least one sub-table. Only the first
		/// sub-table's name decides the path: a name that parses to LevelType.Campaign takes the
		/// campaign path, and every other value goes to the base loader.
		/// </summary>
		protected override bool UpdateLevelRulesFromCSV(ICSVTable csv, string name)
		{
			if (Rules.Levels == null)
			{
				Log.Error("CSV", ErrorCode.DataManager_CSV_Load_Empty_Rules, "Level Rules are null. Cancelling csv import...");
				return false;
			}

			var campaignTables = csv.TableKeys();
			if (campaignTables.Length == 0)
			{
				Log.Error("CSV", ErrorCode.DataManager_CSV_Load_Invalid_Spreadsheet, "There were no tables in the csv entry: " + name);
				return false;
			}

			var firstCampaignEntryKey = campaignTables[0];

			var campaignData = csv.Table(firstCampaignEntryKey);
			var type = (LevelType)CSVUtilities.TryParseEnum(typeof(LevelType), campaignData.Name);

			switch (type)
			{
					case LevelType.Campaign:
					return UpdateCampaignAndLevelRulesFromCSV(csv, name, campaignData);
					default:
					return base.UpdateLevelRulesFromCSV(csv, name);
			}
		}

		protected bool UpdateCampaignAndLevelRulesFromCSV(ICSVTable csv, string name, ICSVTable campaignData)
		{
			// The number of values in the Levels column sets how many levels are read. The later
			// loops index setupLevels up to this count, so it must hold at least that many
			// entries.
			var rowCount = campaignData.ValueCount("Levels");

			var setupLevels = new List<LevelRule>();
			
			// Must run before the campaign is built, because HasSetupCampaignRule reads these
			// level names and writes their SubGroupName.
			SetupLevelRule(csv, campaignData, setupLevels, rowCount);

			CampaignRule campaign;

			// Returns true whenever setupLevels is non-empty; the campaign is stored only in that
			// case.
			bool hasSetupCampaign = HasSetupCampaignRule(csv, campaignData, setupLevels, rowCount, out campaign);

			// link the zero levels up all of the chapters
			if (!LinkLevels(csv, campaignData, setupLevels, rowCount))
			{
				return false;
			}

			// Reached only when linking succeeded, so a link failure adds no level from this
			// table.
			for (var i = 0; i < rowCount; ++i)
			{
				Rules.Levels.AddOrUpdate(setupLevels[i].Name, setupLevels[i]);
			}

		  if (hasSetupCampaign)
		  {
		    Rules.Campaigns.AddOrUpdate(campaign.Name, campaign);
		  }
			return true;
		}

		/// <summary>
		/// Returns false with an empty campaign when no levels were set up. Otherwise each level
		/// row i joins the chapter given by its Chapter cell, and the first row seen for a chapter
		/// creates it. Example: Chapter cells 0, 0, 1 make chapter 0 from row 0 holding levels 0
		/// and 1, and chapter 1 from row 2 holding level 2.
		/// </summary>
		private bool HasSetupCampaignRule(ICSVTable csvTable, ICSVTable campaignTable, List<LevelRule> levelRules, int numLevels, out CampaignRule campaignRule)
		{
			campaignRule = new CampaignRule();
			campaignRule.Name = csvTable.Name;
			// The sort order comes from row 0 of the Order column of the outer table, not the
			// campaign sub-table.
			campaignRule.SortOrder = csvTable.Value<int>("Order", 0);
			campaignRule.LevelNames = new List<string>();
			campaignRule.Chapters = new List<CampaignChapterRule>();

			if (levelRules.Count == 0)
			{
				return false;
			}

			campaignRule.Chapters.Add(new CampaignChapterRule());

			var chapterRules = new Dictionary<int, CampaignChapterRule>();
			for (int i = 0; i < numLevels; ++i)
			{
				LevelRule level = levelRules[i];
				campaignRule.LevelNames.Add(level.Name);

				// A negative chapter throws FormatException instead of returning false, so the
				// exception propagates out of the campaign update.
				int chapter = campaignTable.Value<int>("Chapter", i);
				if (chapter < 0)
				{
					throw new FormatException("Chapter cannot be negative in campaign: " + campaignRule.Name + " was: " + chapter);
				}

				if (!chapterRules.ContainsKey(chapter))
				{
					GetNewCampaignChapter(chapter, chapterRules, campaignTable, campaignRule.Name, i);		
				}
				var storedChapter = chapterRules[chapter];
				level.SubGroupName = storedChapter.Name;
				
				chapterRules[chapter].LevelNames.Add(level.Name);
			}

			// Replaces the Chapters list with one entry per distinct chapter number seen.
			campaignRule.Chapters = chapterRules.Values.ToList();

			return true;
		}

		/// <summary>
		/// Every setting is read from row level, the first row that named this chapter. The caller
		/// checks ContainsKey first, since Dictionary.Add throws on a duplicate key.
		/// </summary>
		private void GetNewCampaignChapter(int chapterID, Dictionary<int, CampaignChapterRule> chapterRules, ICSVTable campaignTable, string campaignName, int level)
		{
			CampaignChapterRule campaignChapter = new CampaignChapterRule();
			campaignChapter.Index = chapterID;
			campaignChapter.LevelNames = new List<string>();
			campaignChapter.Name = CreateSubGroupName(campaignTable, campaignName, chapterID).ToString();
			// Created from the chapter after its Index and Name are set.
			campaignChapter.NameLocalizationKey = LocalizationUtil.CreateNamedRuleString(campaignChapter);

		  campaignChapter.CampaignName = campaignName;
			campaignChapter.RequiresBuilding = campaignTable.Value<string>("RequiresBuilding", level);
			campaignChapter.RequiresBuildingLevel = campaignTable.Value<int>("RequiresLevel", level);
			// A null entry for the building clears both the building and its level, so the level
			// read from that row is dropped.
			if (CSVTable.IsNullEntry(campaignChapter.RequiresBuilding))
			{
				campaignChapter.RequiresBuilding = string.Empty;
				campaignChapter.RequiresBuildingLevel = 0;
			}
			campaignChapter.Background = campaignTable.Value<string>("ChapterPrefab", level);
			campaignChapter.ComingSoon = campaignTable.Value<bool>("ComingSoon", level);


			chapterRules.Add(chapterID, campaignChapter);
			// With no ChapterPrefab value, the background falls back to the chapter name.
			if (string.IsNullOrEmpty(chapterRules[chapterID].Background))
			{
				chapterRules[chapterID].Background = chapterRules[chapterID].Name;
			}
		}
    }
}
