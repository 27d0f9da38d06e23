/*
 * Protobuf record for a tutorial event: a guide, a tutorial name and a float delay.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.TutorialRules
{
	[ProtoContract(SkipConstructor=true)]
	public class TutorialEventRule
	{
		[ProtoMember(1)]
		public GuideRule Guide { get; set; }

		[ProtoMember(2)]
		public String Tutorial { get; set; }
		
		[ProtoMember(3)]
		public float Delay { get; set; }	
	}
}
