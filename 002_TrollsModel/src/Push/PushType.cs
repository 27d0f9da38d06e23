using ProtoBuf;

namespace TrollsModel.Push
{
	/// <summary>
	/// PushType is stored in tutorial conditions and actions, so its order must stay fixed. None
	/// must not be saved.
	/// </summary>
	public enum PushType
	{
		// NOTE: Used to specify undefined types. Not to be saved into persistent data.
		None,
		// A push that is a timed reminder for the player to come back and play, 
		// is generic and dependent on global data. As data is likely to change between
		// builds and server upgrades and such, this type push will never be sent out
		// as a legacy type, but instead gathered from ontime data.
		TimedReminder,
		// A push that is a timed push for completed upgrades.
		// It is legacy and will be sent out from the server in 
		// certain intervals.
		CollectUpgrade,
		// A push that is a timed push for harvestable gold.
		// It is also legacy and will be sent out.
		HarvestGold,
		// A push that is a timed push for harvestable supply.
		// It is also legacy and will be sent out.
		HarvestSupply,
		// Placeholder for gems, is just here so that the code does
		// not need to deal with legacy types here. This one is not
		// meant for sending out as a legacy type.
		HarvestGems,
		// A push that is a timed reminder for the player to come claim
		// league rewards.
		CollectLeague,
		}
}
