/*
 * Contract for objects that carry a settable integer level.
 */
namespace TrollsModel.Rules
{
	public interface ILevel 
	{
		int Level { get; set; }
	}
}
