/*
 * Direction a language is written in: left to right or right to left.
 */
namespace Polyglot
{
	public enum LanguageDirection
	{
		LeftToRight,
		RightToLeft
	}
}
