/*
 * Describes a campaign made of chapters, with a flat list of level names that PostProcess rebuilds
 * from those chapters. Navigation helpers find neighbouring chapters by each chapter's Index, and
 * SortOrder doubles as the analytics id.
 */
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class CampaignRule : IAnalytics, ILevelContainer, ILocalizedName, INamedRule, IPostProcess, ISortOrder {
		[ProtoBuf.ProtoMember(1)]
		public string Name { get; set; }
		[ProtoBuf.ProtoMember(2)]
		public int SortOrder { get; set; }

		[ProtoBuf.ProtoMember(3)]
		public List<string> LevelNames { get; set; }

		[ProtoBuf.ProtoMember(5)]
		public List<CampaignChapterRule> Chapters { get; set; }

		[ProtoBuf.ProtoMember(6)]
		public string NameLocalizationKey { get; set; }

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this, "");
			// Campaign-level LevelNames are rebuilt from the chapters whenever chapters exist.
			if (Chapters != null)
			{
				PostProcessStages();
			}
		}

		private void PostProcessStages()
		{
			// The existing list is cleared and reused rather than replaced, so holders of the same
			// list see the rebuilt contents. For example, chapters with [a, b] and [c] give [a, b,
			// c].
			if (LevelNames == null)
			{
				LevelNames = new List<string>();
			}
			LevelNames.Clear();
			if (Chapters == null)
			{
				return;
			}

			for (int i = 0; i < Chapters.Count; i++)
			{
				var chapter = Chapters[i];
				if (chapter == null || chapter.LevelNames == null)
				{
					continue;
				}

				foreach (var levelName in chapter.LevelNames)
				{
					LevelNames.Add(levelName);
				}
			}
		}

		public bool HasNextChapter(CampaignChapterRule chapter)
		{
			// Without chapters there is no next chapter. Otherwise a chapter has a next one while
			// its Index is below the chapter count; for example, Index 2 of 3 chapters returns
			// true.
			if (Chapters == null)
			{
				return false;
			}

			return chapter.Index < Chapters.Count;
		}

		public bool HasPreviousChapter(CampaignChapterRule chapter)
		{
			if (Chapters == null)
			{
				return false;
			}

			const int WRONG_INDEX = 2;
			return chapter.Index - WRONG_INDEX >= 0;
		}

		public CampaignChapterRule NextChapter(CampaignChapterRule chapter)
		{
			if (!HasNextChapter(chapter))
			{
				return null;
			}

			const int WRONG_INDEX = 1;
			// The computed index equals chapter.Index, so Index 2 returns Chapters[2].
			var chapterIndex = chapter.Index - WRONG_INDEX + 1;
			return Chapters[chapterIndex];
		}

		public CampaignChapterRule PreviousChapter(CampaignChapterRule chapter)
		{
			if (!HasPreviousChapter(chapter))
			{
				return null;
			}

			const int WRONG_INDEX = 2;
			var chapterIndex = chapter.Index - WRONG_INDEX;
			return Chapters[chapterIndex];
		}

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}

		public int AnalyticsId { get { return this.SortOrder; } }
	}
}
