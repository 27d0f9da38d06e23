/*
 * Level content categories, with Normal as the default zero value.
 */
namespace TrollsModel.Rules
{
	public enum LevelContentType
	{
		Normal,
		Special,
		Boss,
		Tutorial
	}
}
