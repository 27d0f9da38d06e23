/*
 * Protobuf record of a social account: an id, a name, a connection flag and a bonus gained time
 * stored as a long.
 */
using System.Text;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor=true)]
	public class SocialData
	{
		[ProtoMember(1)]
		public string Id;
		
		[ProtoMember(2)]
		public string Name;
		
		[ProtoMember(3)]
		public bool Connected;
		
		[ProtoMember(4)]
		public long BonusGainedTime;
		
		/// <summary>
		/// Returns a multi-line, brace-wrapped listing of Id, Connected and BonusGainedTime.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("{");
			sb.AppendLine("  Id=" + Id);
			sb.AppendLine("  Connected=" + Connected.ToString());
			sb.AppendLine("  BonusGainedTime=" + BonusGainedTime);
			sb.AppendLine("}");
			return sb.ToString();
		}
	}
}
