/*
 * Two budget categories, with Normal as the default zero value.
 */
namespace TrollsModel.Rules
{
	public enum BudgetType
	{
		Normal,
		Special
	}
}
