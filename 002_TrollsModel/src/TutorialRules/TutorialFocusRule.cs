/*
 * Protobuf settings for a tutorial focus area: a diameter, offsets, a delay, and start and end
 * timings.
 */
using ProtoBuf;

namespace TrollsModel.TutorialRules
{
	[ProtoContract(SkipConstructor=true)]
	public class TutorialFocusRule
	{
		public TutorialFocusRule() { }
		
		/// <summary>
		/// This is a single shared static instance, so changing its properties changes them for
		/// every reader. Its offsets and Delay stay at zero.
		/// </summary>
		public static TutorialFocusRule Default = new TutorialFocusRule()
		{
			Diameter = 300,
			StartDuration = 2.0f,
			StartDiameter = 1500.0f,
			EndDuration = 1.0f
		};
		
		[ProtoMember(1)]
		public int Diameter { get; set; }
				
		[ProtoMember(2)]
		public int XOffset { get; set; }
		
		[ProtoMember(3)]
		public int YOffset { get; set; }
		
		[ProtoMember(4)]
		public float Delay { get; set; }
		
		[ProtoMember(5)]
		public float StartDuration { get; set; }
		
		[ProtoMember(6)]
		public float StartDiameter { get; set; }
		
		[ProtoMember(7)]
		public float EndDuration { get; set; }
	}
}
