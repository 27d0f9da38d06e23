/*
 * Protobuf record with two string-keyed maps of last completion times, one for single items and
 * one for groups. Both maps start empty.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract]
	public class TutorialData
	{
		[ProtoMember(1)]
		public Dictionary<string, DateTime> LastCompletedUtcTimes = new Dictionary<string, DateTime>();
		
		[ProtoMember(2)]
		public Dictionary<string, DateTime> LastGroupCompletedUtcTimes = new Dictionary<string, DateTime>();
	}
}
