/*
 * Keeps per-level statistics: mojo gained, trolls lost, viking deaths by cause and failed
 * objectives, all cleared when a level starts. Stage's level start and end events and its mojo
 * deltas drive it, other code reports losses and kills directly, and CollectedMojoChanged
 * publishes the running total.
 */
using System.Collections.Generic;

using Brimedor;

using System;
using TrollsModel.Rules;

public class StageStats : ServiceSingleton<StageStats>
{
	private int collectedMojo;
	private int trollsLostCount;

	[NonSerialized]
	int round;

	readonly Dictionary<TrollsModel.Rules.Death, int> vikingDeathType = new Dictionary<TrollsModel.Rules.Death, int>();

	public int OldLeaderboardScore{ get; set; }
	/// <summary>
	/// -1 means no viking yet this level; VikingAdded keeps only the first id.
	/// </summary>
	private int firstVikingAddedId = -1;
	readonly List<ObjectiveRule> failedObjectives = new List<ObjectiveRule>();

	public static event Action<int> CollectedMojoChanged;

	public int CollectedMojo
	{
		get
		{ return collectedMojo; }
	}

	public TrollsModel.Rules.LevelRule Level { get; set; }
	public List<ObjectiveRule> FailedObjectives { get { return failedObjectives; } }

	protected override void InitializeService()
	{
		Stage.LevelStartedEvent += LevelStartedEvent;
		Stage.LevelEndedEvent += LevelEndedEvent;

		PausableSingleton<Stage>.Instance.Mojo.ChangedDelta += OnMojoChanged;
	}

	void LevelEndedEvent(LevelRule level, LevelEndType type)
	{
		switch (type)
        {
			case LevelEndType.Defeat:
				Defeat(level);
				break;
			case LevelEndType.Surrender:
				Surrender(level);
				break;
			case LevelEndType.Victory:
				Victory(level);
				break;
		}
	}

	void OnMojoChanged(int delta)
	{
		IncreaseCollectedMojo(delta);
	}

	public void IncreaseCollectedMojo(int delta)
	{
		// Only gains count: a delta of zero or less, such as spending 5 mojo, changes nothing and
		// raises no event.
		if (delta > 0) {
			collectedMojo += delta;

			// Listeners get the total, not the delta: gains of 3 then 4 raise 3, then 7.
			FireMojoChanged();
		}
	}

	void LevelStartedEvent(LevelRule levelDesc)
	{
		// Clear runs first because it nulls Level; Level is then read from the stage, not from the
		// event argument.
		Clear();

		Level = PausableSingleton<Stage>.Instance.LevelRule;
	}

	public void TrollLost(UnitRule desc)
	{
		trollsLostCount++;
	}

    public int TotalTrollsLost
	{
		get
		{ return trollsLostCount; }
	}

	public void VikingWasKilled(Viking viking, DeathArgs args)
	{
		// Suicides count toward no death type.
		if (args.Suicide)
		{
			return;
		}

		IncreaseCounter(vikingDeathType, args.Death);
	}

	protected void FireMojoChanged()
	{
		if (CollectedMojoChanged != null)
		{
			CollectedMojoChanged(collectedMojo);
		}
	}

	private static void IncreaseCounter<TKey>(IDictionary<TKey, int> map, TKey key)
	{
		int value;
		if (map.TryGetValue(key, out value))
		{
			map[key] = value + 1;
		}
		else
		{
			map[key] = 1;
		}
	}

	public void Clear()
	{
		Level = null;

		trollsLostCount = 0;

		collectedMojo = 0;

	    firstVikingAddedId = -1;

		OldLeaderboardScore = 0;

		vikingDeathType.Clear();
		// This is the same list instance FailedObjectives returns, so anyone holding it sees it
		// emptied.
		FailedObjectives.Clear();
	}

    public enum ResultType
    {
        None,
        Lost,
        Won
    }

	void Victory(LevelRule level)
	{
		Level = level;
	}

	void Surrender(LevelRule level)
	{
		// A surrender is recorded exactly as a defeat.
		Defeat(level);
	}

	void Defeat(LevelRule level)
	{
		Level = level;

		if (level == null)
		{
			Log.ErrorNullRef("Game", "level");
			return;
		}

	}

	public void VikingAdded(Viking viking)
	{
		if (firstVikingAddedId == -1) {
			firstVikingAddedId = viking.Id;
		}
	}

	public bool IsSpellUsed()
	{
		return false;
	}
}
