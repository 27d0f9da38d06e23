/*
 * Row spawn placement kinds, of which Default is the only member.
 */
namespace TrollsModel.Rules
{
	public enum RowSpawnType
	{
		Default
	}
}
