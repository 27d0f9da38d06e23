/*
 * Protobuf wrapper for one integer score; ToString prints only the number.
 */
namespace TrollsModel
{
	using ProtoBuf;

	[ProtoContract(SkipConstructor = true)]
	public class HighscoreData
	{
		[ProtoMember(1)]
		public int IntScore;

		public override string ToString()
		{
			return IntScore.ToString();
		}
	}
}
