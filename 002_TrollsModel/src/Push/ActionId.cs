using ProtoBuf;

namespace TrollsModel.Push
{
	/// <summary>
	/// The values come from declaration order, so reordering changes the meaning of stored rules.
	/// </summary>
	public enum ActionId
	{
		// Requests that pushes are scheduled based on the current ontime data.
		ScheduleOnTime,
		// Requests that pushes are scheduled when upgrades climax, e.g. when upgrades are all done.
		ScheduleStartedUpgrades,
		// Requests that pushes are scheduled when mines are full.
		ScheduleFullMines,
		// Requests that pushes are scheduled when a league season is about to finish.
		ScheduleLeagueFinished,
		// Requests that pushes are scheduled in relation to league tickets.
		ScheduleLeagueTicket
	}
}
