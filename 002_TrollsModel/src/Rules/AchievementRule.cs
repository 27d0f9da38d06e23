/*
 * Describes an achievement with its ordered AchievementLevelRule levels, type, upgrade name and
 * type, currency, spell, campaign and unit names, and display data such as sort order, icon and
 * localization keys.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class AchievementRule : IContainsLevels<AchievementLevelRule>, IAnalytics, IIconName, ILocalizedDesc, ILocalizedName, INamedRule, IPostProcess, ISortOrder, IUpgradeName
	{
		[ProtoMember(1)]
		public string Name { get; set; }
		[ProtoMember(2)]
		public List<AchievementLevelRule> Levels { get; set; }
		[ProtoMember(3)]
		public AchievementType Type;
		[ProtoMember(4)]
		public string UpgradeName { get; set; }
		[ProtoMember(5)]
		public UpgradeType UpgradeType { get; set; }
		[ProtoMember(6)]
		public Currency Currency { get; set; }
		[ProtoMember(9)]
		public string SpellName { get; set; }
		[ProtoMember(10)]
		public int SortOrder { get; set; }
		[ProtoMember(11)]
		public string NameLocalizationKey { get; set; }
		[ProtoMember(12)]
		public string DescLocalizationKey { get; set; }
		[ProtoMember(13)]
		public string IconName { get; set; }
		[ProtoMember(14)]
		public LevelType LevelType { get; set; }
		[ProtoMember(15)]
		public string CampaignName { get; set; }
		[ProtoMember(16)]
		public string UnitName { get; set; }
		[ProtoMember(17)]
		public int DbId { get; set; }
		/// <summary>
		/// The analytics id is simply DbId, so achievements sharing a DbId report the same id.
		/// </summary>
		public int AnalyticsId { get { return DbId; } }

		public void PostProcess()
		{
			// Passes itself twice to the generic PostProcessUtil overload typed on
			// AchievementLevelRule, once as the rule and once as the level container, with
			// "ACHIEVEMENT" as the string argument.
			PostProcessUtil.PostProcess<AchievementLevelRule>(this, this, "ACHIEVEMENT");
		}

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}
	}
}
