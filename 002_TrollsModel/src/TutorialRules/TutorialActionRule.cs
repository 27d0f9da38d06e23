using System;
using System.Text;
using ProtoBuf;
using TrollsModel.Push;

namespace TrollsModel.TutorialRules
{
	/// <summary>
	/// Tag 5 is not used by any member; reusing it could misread old serialized data.
	/// </summary>
	[ProtoContract(SkipConstructor=true)]
	public class TutorialActionRule
	{
		[ProtoMember(1)]
		public ActionId Id { get; set; }

		[ProtoMember(2)]
		public String Entity { get; set; }
		
		/// <summary>
		/// If set the action can not be aborted by the user.
		/// </summary>
		[ProtoMember(3)]
		public Boolean Force { get; set; }
		
		/// <summary>
		/// If set a arrow pointing at the entity will be displayed
		/// </summary>
		[ProtoMember(4)]
		public Boolean Arrow { get; set; }
		
		/// <summary>
		/// If set the guide text will have a tap shown above it.
		/// </summary>
		[ProtoMember(6)]
		public Boolean Tap { get; set; }
		
		/// <summary>
		/// If true the guide text will be shown
		/// </summary>
		[ProtoMember(7)]
		public Boolean Text { get; set; }
		
		[ProtoMember(8)]
		public TutorialFocusRule Focus
		{
			get;
			set;
		}
		
		[ProtoMember(9)]
		public PushType PushType
		{
			get;
			set;
		}
		
		/// <summary>
		/// This shows only Id, Entity and Force; the flags Arrow, Tap, Text and the Focus settings
		/// are left out.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{").Append(Id);
			if (!String.IsNullOrEmpty(Entity)) {
				builder.Append(" ").Append(Entity);
			}
			if (Force) {
				builder.Append(" Forced");
			}
			builder.Append("}");
			return builder.ToString();
		}
	}
}
