// Stand-in for Polyglot's Language enum: the languages of the shipped table (Resources/Localization), in its column order.
namespace Polyglot
{
	public enum Language
	{
		English,
		French
	}
}
