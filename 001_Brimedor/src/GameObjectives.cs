using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;

/// <summary>
/// Decides victory and defeat. An objective fails when a viking gets past its Column and succeeds
/// when every viking has spawned and none is left (or the level is won by script).
/// </summary>
public class GameObjectives {
	private readonly List<ObjectiveRule> objectives;
	private readonly ObjectiveState[] states;

	public GameObjectives(List<ObjectiveRule> objectives) {
		this.objectives = objectives;
		states = new ObjectiveState[objectives.Count];
	}

	public bool AnyObjectivesFailed {
		get { return states.Contains(ObjectiveState.Failure); }
	}

	public bool AllObjectivesCompleted {
		get { return states.All(state => state == ObjectiveState.Success); }
	}

	public GameObject FailureReason { get; private set; }

	public void CheckAll() {
		for (int i = 0; i < objectives.Count; i++) {
			if (states[i] == ObjectiveState.None) {
				states[i] = Check(objectives[i]);
			}
		}
	}

	public void CompleteAll() {
		for (int i = 0; i < states.Length; i++) {
			states[i] = ObjectiveState.Success;
		}
	}

	private ObjectiveState Check(ObjectiveRule objective) {
		var stage = PausableSingleton<Stage>.Instance;
		var vikings = stage.Registry.FindVikings();
		for (int i = 0; i < vikings.Count; i++) {
			if (vikings[i].Grid.x < objective.Column) {
				FailureReason = vikings[i].GameObject;
				StageStats.Instance.FailedObjectives.Add(objective);
				return ObjectiveState.Failure;
			}
		}
		if (stage.ScriptedWin || (stage.GameState.AllVikingsSpawned && vikings.Count == 0)) {
			return ObjectiveState.Success;
		}
		return ObjectiveState.None;
	}
}
