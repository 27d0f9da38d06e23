/*
 * Protobuf rule for a push notification: localization keys, timing, category, conditions and an
 * optional action. PostProcess runs the shared post-processing first, then sets
 * ActionLocalizationKey to Name in upper case followed by _ACTION. This replaces any stored value,
 * and an empty Name leaves the key null.
 */
using System;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using ProtoBuf;
using System.Collections.Generic;

namespace TrollsModel.Push
{
	[ProtoContract]
	public class PushMessageRule : ILocalizedDesc, ILocalizedName, INamedRule, IPostProcess
	{
		[ProtoMember(1)]
		public string Name { get; set; }
		[ProtoMember(2)]
		public string NameLocalizationKey { get; set; }
		[ProtoMember(3)]
		public string DescLocalizationKey { get; set; }
		[ProtoMember(4)]
		public PushTime Time;
		[ProtoMember(5)]
		public string ActionLocalizationKey { get; set; }
		[ProtoMember(6)]
		public List<TutorialConditionRule> Conditions { get; set; }
		[ProtoMember(7)]
		public string Category { get; set; }
		[ProtoMember(8)]
		public bool ScheduleOnStart;
		[ProtoMember(9)]
		public PushActionRule Action;

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this, "");
			ActionLocalizationKey = LocalizationUtil.CreateActionRuleString(Name);
		}
	}
}
