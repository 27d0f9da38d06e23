/*
 * Contract for rules that expose a guide localization key string.
 */
namespace TrollsModel.Rules
{
	public interface ILocalizedGuide
	{
		string GuideLocalizationKey { get; set; }
	}
}
