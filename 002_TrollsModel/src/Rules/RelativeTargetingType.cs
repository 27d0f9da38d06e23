/*
 * Whether targeting is relative to the target or to the source.
 */
namespace TrollsModel.Rules
{
	public enum RelativeTargetingType
	{
		Target,
		Source
	}
}
