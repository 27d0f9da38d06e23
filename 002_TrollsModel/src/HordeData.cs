/*
 * Horde mode state as a protobuf message: the current and maximum round, a seed and a power value.
 * ToString prints all four on one line for logging.
 */
using System.Text;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor = true)]
	public class HordeData
	{
		[ProtoMember(1)]
		public int Round;
		[ProtoMember(2)]
		public int Seed;
		[ProtoMember(3)]
		public int MaxRound;
		[ProtoMember(4)]
		public int HordePower;

		public override string ToString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("{Round=").Append(Round).Append(" Seed=").Append(Seed).Append(" MaxRound=").Append(MaxRound).
				Append(" HordePower=").Append(HordePower).Append("}");
			return s.ToString();
		}
	}
}
