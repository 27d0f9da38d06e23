/*
 * Contract for the recharge times and the mojo and gem costs of player entities.
 */
namespace TrollsModel.Rules
{
	public interface IPlayerEntityRule
	{
		int InitialRechargeTime { get; set; }
		int RechargeTime { get; set; }
		int MojoCost { get; set; }
		int GemCost { get; set; }
	}
}
