/*
 * Condition kinds: True, False, health percent below, and buff presence checks.
 */
namespace TrollsModel.Rules
{
	public enum AbilityConditionType
	{
		True,
		False,
		HealthPercentBelow,
		Buffed,
		NotBuffed
	}
}
