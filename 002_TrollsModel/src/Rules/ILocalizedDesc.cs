/*
 * Contract for rules that expose a description localization key string.
 */
namespace TrollsModel.Rules
{
	public interface ILocalizedDesc
	{
		string DescLocalizationKey { get; set; }
	}
}
