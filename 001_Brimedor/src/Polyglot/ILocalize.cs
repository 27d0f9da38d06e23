/*
 * Implemented by objects that update themselves when localization is applied.
 */
namespace Polyglot
{
	public interface ILocalize
	{
		void OnLocalize();
	}
}
