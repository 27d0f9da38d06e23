/*
 * Describes a building by name with its ordered levels, localization key, sort order, and
 * selectable and start-full flags. PostProcess passes the building to PostProcessUtil as both the
 * rule and the level container.
 */
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class BuildingRule : IContainsLevels<BuildingLevelRule>, ILocalizedName, INamedRule, IOfferIconName, IPostProcess, ISelectable, ISortOrder  {
		[ProtoBuf.ProtoMember(1)]
		public string Name { get; set; }
		[ProtoBuf.ProtoMember(2)]
		public List<BuildingLevelRule> Levels { get; set; }
		[ProtoBuf.ProtoMember(3)]
		public string NameLocalizationKey { get; set; }

		[ProtoBuf.ProtoMember(4)]
		public int SortOrder { get; set; }

		[ProtoBuf.ProtoMember(5)]
		public bool Selectable { get; set; }
		
		[ProtoBuf.ProtoMember(6)]
		public bool StartFull { get; set; }

		public string OfferIconName
		{
			// The offer icon name is the same for every building, and assignments to it are
			// ignored.
			get { return "OfferIcon_building"; }
			set { }
		}

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this, this, "");
		}

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}
	}
}
