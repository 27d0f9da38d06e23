/*
 * Protobuf record of an app request: its type, a player id, and Facebook id and name fields. The
 * constructor is skipped on deserialization.
 */
using System;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor = true)]
	public class AppRequestData
	{
		public enum AppRequestType
		{
			Unknown,
			Invite
		}

		[ProtoMember(1)]
		public AppRequestType Type;

		[ProtoMember(2)]
		public String PlayerId;

		[ProtoMember(3)]
		public String FacebookId;

		[ProtoMember(4)]
		public String FacebookName;
	}
}
