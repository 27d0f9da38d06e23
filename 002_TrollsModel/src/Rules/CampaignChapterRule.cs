/*
 * Describes one indexed chapter of a campaign: background, campaign name, level names, a required
 * building with its level, and a coming-soon flag.
 */
namespace TrollsModel.Rules
{
	using System.Collections.Generic;

	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class CampaignChapterRule : IIndexedRule, ILevelContainer, ILocalizedName, INamedRule, IPostProcess {

		[ProtoBuf.ProtoMember(1)]
		public string Name { get; set; }
		[ProtoBuf.ProtoMember(2)]
		public int Index { get; set; }
		[ProtoBuf.ProtoMember(3)]
		public string Background { get; set; }

		/// <summary>
		/// CampaignRule.PostProcess copies these names in order into the campaign's LevelNames,
		/// skipping chapters whose list is null.
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public List<string> LevelNames { get; set; }

		[ProtoBuf.ProtoMember(5)]
		public string CampaignName { get; set; }

		[ProtoBuf.ProtoMember(6)]
		public string NameLocalizationKey { get; set; }

		[ProtoBuf.ProtoMember(7)]
		public string RequiresBuilding { get; set; }

		[ProtoBuf.ProtoMember(9)]
		public int RequiresBuildingLevel { get; set; }

		[ProtoBuf.ProtoMember(10)]
		public bool ComingSoon { get; set; }

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this, "");
		}
	}
}
