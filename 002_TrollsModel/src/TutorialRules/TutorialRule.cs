/*
 * Protobuf-serialized tutorial rule that names a list of conditions and one action. It also
 * carries a location, minimum session and delay times, pre and post events, localization keys, an
 * analytics id, a sort order, a delay group and a post delay. PostProcess fills in missing text
 * and guide localization keys from Name, and ToString delegates to ToStringUtil.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.TutorialRules
{
	[ProtoContract(SkipConstructor=true)]
	public class TutorialRule : INamedRule, IAnalytics, IPostProcess, ILocalizedGuide, ISortOrder
	{
		[ProtoMember(1)]
		public string Name { get; set; }

		[ProtoMember(2)]
		public List<TutorialConditionRule> Conditions { get; set; }

		[ProtoMember(9)]
		public TutorialActionRule Action { get; set; }
		
		[ProtoMember(10)]
		public LocationType Location { get; set; }
		
		[ProtoMember(11)]
		public int MinSessionTime { get; set; }
		
		[ProtoMember(12)]
		public int MinDelayTime { get; set; }
		
		[ProtoMember(16)]
		public TutorialEventRule PreEvent { get; set; }
		
		[ProtoMember(17)]
		public TutorialEventRule PostEvent { get; set; }
		
		[ProtoMember(18)]
		public string TextLocalizationKey { get; set; }
		
		[ProtoMember(19)]
		public string GuideLocalizationKey { get; set; }
		
		[ProtoMember(20)]
		public int AnalyticsId { get; set; }
		
		[ProtoMember(21)]
		public int SortOrder { get; set; }
		
		[ProtoMember(22)]
		public string DelayGroup { get; set; }
		
		[ProtoMember(23)]
		public float PostDelay { get; set; }

		public void PostProcess()
		{
			// Only null keys are replaced, so an empty string from data stays empty. Name must be
			// non-null whenever either key is missing. ToUpperInvariant keeps the result
			// independent of culture. For example, Name "Intro" gives "TUTORIAL_INTRO_TEXT" and
			// "TUTORIAL_INTRO_GUIDE".
			if (TextLocalizationKey == null)
			{
				TextLocalizationKey = "TUTORIAL_" + Name.ToUpperInvariant() + "_TEXT";
			}
			
			if (GuideLocalizationKey == null)
			{
				GuideLocalizationKey = "TUTORIAL_" + Name.ToUpperInvariant() + "_GUIDE";
			}
		}

		public override string ToString()
		{
			return ToStringUtil.ToString(this);
		}
	}
}
