/*
 * Holds one built level: the rule, background, spawns, milestones, unit grid setups, objectives,
 * lane, army and type are fixed in the constructor, while mojo, duration, levels, size, ground and
 * audio values are set afterwards. ToString prints a debug listing of spawns with milestone
 * separators, followed by the objectives.
 */
using System.Collections.Generic;
using System.Text;
using TrollsModel.Rules;
using UnityEngine;

public class GeneratedLevel {
	public GeneratedLevel(LevelRule levelRule, LevelBackgroundRule background, List<SpawnTime> spawns, List<float> milestones, List<UnitGridSetup> units, List<ObjectiveRule> objectives, LaneRule lane, ArmyRule army, LevelType levelType) {
		LevelRule = levelRule;
		Name = levelRule.Name;
		Background = background;
		Milestones = milestones;
		Spawns = spawns;
		Objectives = objectives;
		Lane = lane;

		Army = army;
		Units = units;

		Type = levelType;
	}

	public LevelRule LevelRule { get; set; }

	public string Name { get; set; }
	public LevelBackgroundRule Background { get; set; }

	public LaneRule Lane { get; private set; }
	public List<UnitGridSetup> Units { get; private set; }
	public List<SpawnTime> Spawns { get; private set; }

	public List<float> Milestones { get; private set; }

	public List<ObjectiveRule> Objectives { get; private set; }

	public bool MojoDisabled { get; set; }
	public int MojoAtStart { get; set; }
	public float MojoPerSecond { get; set; }

	public float TotalDuration { get; set; }

	public int PowerLevel { get; set; }

	public int EnemyLevel { get; set; }

	public int BossLevel { get; set; }

	public int Width { get; set; }

	public int Height { get; set; }

	public ArmyRule Army { get; private set; }

	public string Ground { get; set; }

	public string AmbienceSound { get; set; }

	public string[] MusicPlaylist { get; set; }

	public LevelType Type { get; private set; }

	/// <summary>
	/// Parsed from the background's hex string on every read.
	/// </summary>
	public Color CrossColor => Background.Color.FromHex();

	public override string ToString() {
		StringBuilder builder = new StringBuilder();

		// idx walks Milestones alongside the time-ordered spawns, printing at most one separator
		// before each spawn. With milestone 10 and spawns at 5 and 12, the line appears before 12;
		// milestones after the last spawn are never printed.
		int idx = 0;

		builder.AppendLine("Spawns: {");
		foreach (SpawnTime spawn in Spawns) {
			// Null spawns are skipped without advancing the milestone index.
			if (spawn == null)
				continue;

			if (idx < Milestones.Count && Milestones[idx] <= spawn.Time) {
				builder.AppendFormat("  {0:F1} ----------------------\n", Milestones[idx]);
				idx++;
			}

			// Each line shows time to one decimal, enemy name, level in brackets and lane.
			builder.AppendFormat("  {0:F1} ", spawn.Time);
			builder.Append(spawn.EnemyRule.Name);
			builder.Append(" (").Append(spawn.Level).Append(")");
			builder.Append(" in lane ");
			builder.Append(spawn.Lane);
			builder.AppendLine();
		}

		builder.AppendLine("}");

		builder.AppendLine("Objectives: {");
		for (int i = 0; i < Objectives.Count; i++) {
			builder.Append("  ").AppendLine(Objectives[i].ToString());
		}
		builder.AppendLine("}");

		return builder.ToString();
	}
}
