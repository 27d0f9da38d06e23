/*
 * Two condition kinds: HasBuff, which is zero, and NotHasBuff.
 */
namespace TrollsModel.Rules
{
	public enum BuffConditionType
	{
		HasBuff,
		
		NotHasBuff
	}
}
