/*
 * Exercises the rule and save types on their own, with no engine running. Rule dictionaries are
 * written and read back with protobuf-net, then PostProcessRules fills the fields derived from
 * dictionary keys and level links. The other tests check time windows, push times, army slot
 * filling and chapter paging against fixed dates and small hand-built rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using Xunit;

namespace Brimedor.Tests
{
	public class ModelTests
	{
		static T RoundTrip<T>(T value)
		{
			// Writes into memory and reads back a new object. The position must return to 0, or
			// Deserialize would start at the end of the written data.
			var stream = new MemoryStream();
			Serializer.Serialize(stream, value);
			stream.Position = 0;
			return Serializer.Deserialize<T>(stream);
		}

		[Fact]
		public void UnitRulesRoundTripAndTakeTheirKeysAsNames()
		{
			var units = new RuleDictionary<UnitRule>();
			// Name is never set before the round trip, so the name asserted below must come from
			// the dictionary key.
			units["TrollFighter"] = new UnitRule { Prefab = "TrollFighter", Levels = new List<UnitLevelRule> { new UnitLevelRule(), new UnitLevelRule() } };
			var loaded = RoundTrip(units);
			loaded.PostProcessRules();
			var rule = loaded["TrollFighter"];
			Assert.Equal("TrollFighter", rule.Name);
			Assert.Equal("TrollFighter", rule.Prefab);
			Assert.Equal(2, rule.Levels.Count);
			Assert.Equal("TrollFighter", rule.Levels[1].Name);
			// Level indices are one-based: the level at list index 1 gets Index 2, and each level
			// takes its unit's name.
			Assert.Equal(2, rule.Levels[1].Index);
		}

		[Fact]
		public void LevelRulesLinkBackAndGetGroupKeys()
		{
			var levels = new LevelRuleDictionary();
			levels["Forest1_1"] = new LevelRule { GroupName = "Forest", NextLevels = new List<string> { "Forest1_2" } };
			levels["Forest1_2"] = new LevelRule { GroupName = "Forest" };
			levels["Arena"] = new LevelRule { Type = LevelType.League };
			var loaded = RoundTrip(levels);
			loaded.PostProcessRules();
			// PrevLevels is built from the other levels' NextLevels, so Forest1_2 learns that
			// Forest1_1 leads to it.
			Assert.Equal(new[] { "Forest1_1" }, loaded["Forest1_2"].PrevLevels);
			// The localization key is derived: group "Forest" gives "FOREST_LEVEL", while a
			// league-type level with no group gives "LEAGUE_LEVEL".
			Assert.Equal("FOREST_LEVEL", loaded["Forest1_1"].NameLocalizationKey);
			Assert.Equal("LEAGUE_LEVEL", loaded["Arena"].NameLocalizationKey);
			Assert.Equal("Arena", loaded["Arena"].Name);
		}

		[Fact]
		public void TimedEventsFollowTheirYearlyOrWeeklyWindow()
		{
			// The window wraps the year end. 24 December and 5 January, the last day, are inside
			// it; 6 January and 19 December fall just outside.
			var christmas = new TimedEventRule { Yearly = new YearlyEventRule { FromMonth = 12, FromDay = 20, ToMonth = 1, ToDay = 5 } };
			Assert.True(christmas.AvailableAt(new DateTime(2026, 12, 24)));
			Assert.True(christmas.AvailableAt(new DateTime(2027, 1, 5)));
			Assert.False(christmas.AvailableAt(new DateTime(2027, 1, 6)));
			Assert.False(christmas.AvailableAt(new DateTime(2026, 12, 19)));

			// 13 December 2026 is a Sunday and 14 December a Monday, so day 7 is Sunday here and
			// the window from 6 to 7 leaves Monday out.
			var weekend = new TimedEventRule { Weekly = new WeeklyEventRule { FromDayOfWeek = 6, ToDayOfWeek = 7, Weeks = 1 } };
			Assert.True(weekend.AvailableAt(new DateTime(2026, 12, 13)));
			Assert.False(weekend.AvailableAt(new DateTime(2026, 12, 14)));
		}

		[Fact]
		public void ArmyFillsItsSlotsFromTheRuleWithoutChangingIt()
		{
			var rule = new ArmyRule { MaxUnits = 3, MaxSpells = 1, MaxUltimates = 1, DefaultUnits = new List<string> { "TrollFighter" } };
			var units = new List<UnitRule> { new UnitRule { Name = "TrollSlinger" }, new UnitRule { Name = "TrollRock" }, new UnitRule { Name = "TrollEmma" } };
			var spells = new List<SpellRule> { new SpellRule { Name = "Fireball" } };
			var army = new ArmyData();
			// Slots fill with the defaults first, then with the offered units in order until
			// MaxUnits is reached. That gives TrollFighter, TrollSlinger and TrollRock, with
			// TrollEmma left out. An empty ultimate list still yields one empty-string slot.
			army.Initialize(rule, units, spells, new List<SpellRule>());
			Assert.Equal(new[] { "TrollFighter", "TrollSlinger", "TrollRock" }, army.Units);
			Assert.Equal(new[] { "Fireball" }, army.Spells);
			Assert.Equal(new[] { "" }, army.Ultimates);
			// After three slots were filled, the rule's defaults list must still hold only
			// TrollFighter.
			Assert.Equal(new[] { "TrollFighter" }, rule.DefaultUnits);
			// The index is zero-based within Units; TrollSlinger sits second.
			Assert.Equal(1, army.GetUnitIndex("TrollSlinger"));
		}

		[Fact]
		public void CampaignPagesThroughItsChapters()
		{
			var campaign = new CampaignRule { Name = "Forest", Chapters = new List<CampaignChapterRule> { new CampaignChapterRule(), new CampaignChapterRule(), new CampaignChapterRule() } };
			// Indices are set by hand, one-based, because no PostProcessRules runs in this test.
			for (int i = 0; i < campaign.Chapters.Count; i++)
			{
				campaign.Chapters[i].Index = i + 1;
			}
			var first = campaign.Chapters[0];
			var last = campaign.Chapters[2];
			Assert.True(campaign.HasNextChapter(first));
			Assert.Same(campaign.Chapters[1], campaign.NextChapter(first));
			Assert.False(campaign.HasPreviousChapter(first));
			Assert.False(campaign.HasNextChapter(last));
			Assert.Same(campaign.Chapters[1], campaign.PreviousChapter(last));
		}

		[Fact]
		public void ACampaignSavedWithoutItsLevelNamesTakesThemFromItsChapters()
		{
			var campaigns = new RuleDictionary<CampaignRule>();
			campaigns["Forest"] = new CampaignRule { Chapters = new List<CampaignChapterRule> {
				new CampaignChapterRule { LevelNames = new List<string> { "Forest1_1", "Forest1_2" } }, new CampaignChapterRule { LevelNames = new List<string> { "Forest2_1" } } } };
			var loaded = RoundTrip(campaigns);
			loaded.PostProcessRules();
			// The campaign's level list is the chapters' lists joined in chapter order.
			Assert.Equal(new[] { "Forest1_1", "Forest1_2", "Forest2_1" }, loaded["Forest"].LevelNames);
		}

		[Fact]
		public void PushTimeIsAnOffsetOrATimeOfDay()
		{
			var now = new DateTime(2026, 12, 14, 15, 30, 0);
			// FromNow adds 1 day and 2 hours to 15:30 on 14 December, giving 17:30 on the 15th.
			// Without FromNow, the next day is taken at 09:00 and the minutes of now are dropped.
			Assert.Equal(new DateTime(2026, 12, 15, 17, 30, 0), new PushTime { Days = 1, Hours = 2, FromNow = true }.Time(now));
			Assert.Equal(new DateTime(2026, 12, 15, 9, 0, 0), new PushTime { Days = 1, Hours = 9 }.Time(now));
		}
	}
}
