/*
 * Contract for objects that expose a read-only upgrade name string.
 */
namespace TrollsModel.Rules
{
	public interface IUpgradeName
	{
		string UpgradeName { get; }
	}
}
