/*
 * Tracks one level's run through the Setup, Playing and Done states. Cursors into the spawn and
 * milestone lists are popped against an externally set Time, and Update checks the level's
 * objectives. Recharge timers for units, spells and ultimates live in a static list shared by
 * every instance. StartPlay rebuilds that list and UpdateRechargeTimes counts it down each frame.
 * StartRechargeTimer and ResetRechargeProgress set single entries, and GetRechargeProgress turns
 * an entry into a fill fraction.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;

public class GameState {
	private const float MaxSpawnDelayWhenLevelIsEmpty = 2f;

	/// <summary>
	/// Static, so it outlives any GameState; Clear and StartPlay both empty it.
	/// </summary>
	private static readonly List<RechargeTimer> RechargeTimes = new List<RechargeTimer>();

	private GameStateType state;

	/// <summary>
	/// Index of the next spawn PopSpawn will return; spawns are handed out strictly in list order,
	/// so a later entry waits until every earlier one is due.
	/// </summary>
	private int nextSpawnIndex;

	private int nextMilestoneIndex;

	public GameState(GeneratedLevel generatedLevel) {
		nextSpawnIndex = 0;
		nextMilestoneIndex = 0;
		state = GameStateType.Setup;
		GeneratedLevel = generatedLevel;
		Objectives = new GameObjectives(generatedLevel.Objectives);
	}

	public GeneratedLevel GeneratedLevel { get; private set; }

	public GameObjectives Objectives { get; private set; }

	public float Time { get; set; }

	/// <summary>
	/// Timers are rebuilt on every call, but the state only moves from Setup to Playing, and Done
	/// is never left.
	/// </summary>
	public void StartPlay() {
		InitializeRechargeTimes();
		if (State == GameStateType.Setup) {
			state = GameStateType.Playing;
		}
	}

	public void StopPlay() {
		if (State == GameStateType.Playing) {
			state = GameStateType.Done;
		}
	}

	public bool AllVikingsSpawned {
		get {
			return State == GameStateType.Playing
			       && nextSpawnIndex >= GeneratedLevel.Spawns.Count;
		}
	}

	/// <summary>
	/// Skips idle time: with the next spawn at 30 and Time at 10, Time jumps to 28; at 29 it stays,
	/// since Time is never moved back.
	/// </summary>
	public void SpeedUp() {
		SpawnTime nextSpawn = NextSpawn;
		if (nextSpawn == null) {
			return;
		}
		float nextSpawnTimeWithoutSkipping = nextSpawn.Time - MaxSpawnDelayWhenLevelIsEmpty;
		if (Time < nextSpawnTimeWithoutSkipping) {
			Time = nextSpawnTimeWithoutSkipping;
		}
	}

	public SpawnTime NextSpawn {
		get { return AllVikingsSpawned ? null : GeneratedLevel.Spawns.ElementAt(nextSpawnIndex); }
	}

	public GameStateType State { get { return state; } }

	/// <summary>
	/// Unlike NextSpawn this ignores State, and each call pops at most one due spawn: with two
	/// spawns at 5 and Time at 6, two calls return both.
	/// </summary>
	public SpawnTime PopSpawn() {
		var spawnTime = GeneratedLevel.Spawns.ElementAtOrDefault(nextSpawnIndex);
		if (spawnTime == null) {
			return null;
		}

		if (Time < spawnTime.Time) {
			return null;
		}

		nextSpawnIndex++;
		return spawnTime;
	}

	/// <summary>
	/// Returns true once per milestone whose time has been reached, using the same in-order cursor
	/// scheme as PopSpawn.
	/// </summary>
	public bool PopMilestone() {
		List<float> milestones = GeneratedLevel.Milestones;
		if (nextMilestoneIndex >= milestones.Count) {
			return false;
		}

		float milestone = milestones.ElementAt(nextMilestoneIndex);
		if (Time < milestone) {
			return false;
		}

		nextMilestoneIndex++;
		return true;
	}

	public void Update() {
		Objectives.CheckAll();
	}

	public static RechargeTimer FindRechargeTime(UpgradeRule rule) {
		for (int i = 0; i < RechargeTimes.Count; i++) {
			RechargeTimer rechargeTimer = RechargeTimes[i];
			if (rechargeTimer.EntityName == rule.UpgradedEntityName) {
				return rechargeTimer;
			}
		}
		return null;
	}

	public static RechargeTimer FindRechargeTime(string entityName) {
		for (int i = 0; i < RechargeTimes.Count; i++) {
			RechargeTimer rechargeTimer = RechargeTimes[i];
			if (rechargeTimer.EntityName == entityName) {
				return rechargeTimer;
			}
		}
		return null;
	}

	/// <summary>
	/// Example: a full recharge of 10 with 4 left gives Percent 0.6 and Done false. A null rule is
	/// Empty, and an entity without a timer, or whose time has run out, is Full.
	/// </summary>
	public static Progress GetRechargeProgress(UpgradeRule rule) {
		if (rule == null) {
			return Progress.Empty;
		}

		RechargeTimer rechargeTimer = FindRechargeTime(rule);
		if (rechargeTimer == null) {
			return Progress.Full;
		}

		float time = rechargeTimer.RechargeTimeLeft;
		int rechargeTime = GetRechargeTime(rule);

		if (time > 0f) {
			return new Progress {
				Done = false,
				Percent = 1f - Mathf.Clamp01(time / rechargeTime)
			};
		}

		return Progress.Full;
	}

	/// <summary>
	/// Ultimate shares the spell service's recharge time; any other type gives 0.
	/// </summary>
	private static int GetRechargeTime(UpgradeRule rule) {
		// Keyed by rule.Name, while timers are keyed by UpgradedEntityName.
		switch (rule.Type) {
			case UpgradeType.Unit:
				return Brimedor.UnitService.GetRechargeTime(rule.Name);

			case UpgradeType.Spell:
				return Brimedor.SpellService.GetRechargeTime(rule.Name);

				// These use the spell service..
			case UpgradeType.Ultimate:
				return Brimedor.SpellService.GetRechargeTime(rule.Name);

			default:
				return 0;
		}
	}

	/// <summary>
	/// Only rules whose type shares a bit with Unit, Spell or Ultimate get a
	/// timer, starting at the entity's initial recharge time.
	/// </summary>
	private static void InitializeRechargeTimes() {
		RechargeTimes.Clear();

		// A Type that passes this bit test but matches none of the constructor's three cases
		// exactly gets a timer starting at 0.
		var upgradeRulesWithRechargeTimes = from rule in Rules.Upgrades.Values
			where (rule.Type & (UpgradeType.Unit | UpgradeType.Spell | UpgradeType.Ultimate)) > 0
			select rule;
		foreach (UpgradeRule rule in upgradeRulesWithRechargeTimes) {
			RechargeTimes.Add(new RechargeTimer(rule));
		}
	}

	public static void SetRechargeTime(UpgradeRule rule, float time) {
		RechargeTimer rechargeTimer = FindRechargeTime(rule);
		if (rechargeTimer != null) {
			rechargeTimer.RechargeTimeLeft = time;
		} else {
			RechargeTimes.Add(new RechargeTimer(rule, time));
		}
	}

	/// <summary>
	/// Subtracts a share of the unit service's full recharge time, floored at 0: with 20 and factor
	/// 0.25, 12 seconds left become 7. An unknown name changes nothing.
	/// </summary>
	public static void ReduceRechargeTime(string entityName, float factor) {
		RechargeTimer rechargeTimer = FindRechargeTime(entityName);
		int rechargeTime = Brimedor.UnitService.GetRechargeTime(entityName);
		if (rechargeTimer != null) {
			rechargeTimer.RechargeTimeLeft = Mathf.Max(
				0f,
				rechargeTimer.RechargeTimeLeft - (rechargeTime * factor)
			);
		}
	}

	public static void UpdateRechargeTimes() {
		// Call once per frame; each timer loses that frame's deltaTime and stops at 0.
		for (int i = RechargeTimes.Count, j = 0; j < i; j++) {
			RechargeTimer rechargeTimer = RechargeTimes[j];
			rechargeTimer.RechargeTimeLeft = Mathf.Max(rechargeTimer.RechargeTimeLeft - UnityEngine.Time.deltaTime, 0f);
		}
	}

	/// <summary>
	/// Though an instance method, this empties the static timer list shared by all instances.
	/// </summary>
	public void Clear() {
		RechargeTimes.Clear();
	}

	public void ResetRechargeProgress(UpgradeRule rule) {
		SetRechargeTime(rule, 0);
	}

	/// <summary>
	/// Restarts the entity's timer at its full recharge time, which is 0 for types outside Unit,
	/// Spell and Ultimate.
	/// </summary>
	public void StartRechargeTimer(UpgradeRule rule) {
		int rechargeTime = GetRechargeTime(rule);
		SetRechargeTime(rule, rechargeTime);
	}

	public class RechargeTimer {
		public readonly string EntityName;
		public float RechargeTimeLeft;

		public RechargeTimer(UpgradeRule rule) {
			EntityName = rule.UpgradedEntityName;
			switch (rule.Type) {
				case UpgradeType.Unit:
					RechargeTimeLeft = Brimedor.UnitService.GetInitialRechargeTime(rule.UpgradedEntityName);
					break;
				case UpgradeType.Spell:
					RechargeTimeLeft = Brimedor.SpellService.GetInitialRechargeTime(rule.UpgradedEntityName);
					break;
				case UpgradeType.Ultimate:
					RechargeTimeLeft = Brimedor.SpellService.GetInitialRechargeTime(rule.UpgradedEntityName);
					break;
			}
		}

		public RechargeTimer(UpgradeRule rule, float rechargeTimeLeft) {
			EntityName = rule.UpgradedEntityName;
			RechargeTimeLeft = rechargeTimeLeft;
		}
	}

	public enum GameStateType {
		Setup,
		Playing,
		Done
	}
}
