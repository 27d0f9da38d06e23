/*
 * Contract for objects that have a settable boolean Selectable flag.
 */
namespace TrollsModel.Rules
{
	public interface ISelectable
	{
		bool Selectable { get; set; }
	
	}
}
