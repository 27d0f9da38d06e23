// Stand-in for Prime31's GPGPlayerInfo: the signed-in player's id and name.
namespace Prime31
{
	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
	}
}
