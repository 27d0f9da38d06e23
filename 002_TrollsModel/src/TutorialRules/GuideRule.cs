/*
 * Protobuf settings for a guide: a text key, stop-time and close-on-click flags, a position, and
 * delay timings.
 */
using System;
using ProtoBuf;

namespace TrollsModel.TutorialRules
{
	[ProtoContract(SkipConstructor=true)]
	public class GuideRule
	{
		/// <summary>
		/// The contract skips constructors, so these defaults apply only when code calls this
		/// constructor, not to deserialized instances.
		/// </summary>
		public GuideRule(String textkey, Boolean stopTime, Boolean closeOnClick)
		{
			Textkey = textkey;
			StopTime = stopTime;
			CloseOnClick = closeOnClick;
			
			Position = GuidePosition.BottomLeft;
			Delay = 0;
			CloseButtonDelay = 0.25f;
			HandTapDelay = 4;
		}

		[ProtoMember(1)]
		public String Textkey { get; set; }

		[ProtoMember(3)]
		public Boolean StopTime { get; set; }

		[ProtoMember(4)]
		public Boolean CloseOnClick { get; set; }

		[ProtoMember(5)]
		public GuidePosition Position { get; set; }

		[ProtoMember(6)]
		public float Delay;
		
		[ProtoMember(7)]
		public float CloseButtonDelay;
		
		[ProtoMember(8)]
		public float HandTapDelay;
	}
}
