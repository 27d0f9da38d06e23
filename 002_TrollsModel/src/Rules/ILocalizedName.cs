/*
 * Contract for rules that expose a name localization key string.
 */
namespace TrollsModel.Rules
{
	public interface ILocalizedName
	{
		string NameLocalizationKey { get; set; }
	}
}
