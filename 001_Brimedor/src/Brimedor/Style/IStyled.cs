/*
 * Implemented by objects that must react when their style changes.
 */
namespace Brimedor.Style
{
	public interface IStyled
	{
		void OnStyleChanged();
	}
}
