/*
 * Protobuf record of a stage's star count and attempt count.
 */
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract]
	public class StageData
	{
		public StageData() { }
		
		[ProtoMember(1)]
		public int Stars
		{
			get;
			set;
		}
		
		[ProtoMember(2)]
		public int Attempts
		{
			get;
			set;
		}
	}
}
