/*
 * Two yield instructions keep a coroutine suspended until either the given seconds of scaled game
 * time pass or the panel's Finish flag becomes true. The end time is fixed when the instruction is
 * constructed.
 */
using UnityEngine;

namespace Brimedor.Village.UI
{
	public class WaitForFinishOrSeconds : CustomYieldInstruction
	{
		private float endTime;
		private readonly SkillsPanel skillsPanel;

		public WaitForFinishOrSeconds(float seconds, SkillsPanel skillsPanel)
		{
			endTime = Time.time + seconds;
			this.skillsPanel = skillsPanel;
		}

		public override bool keepWaiting
		{
			get { return skillsPanel.Finish == false && (Time.time < endTime); }
		}
	}

	public class WaitForStatsFinishOrSeconds : CustomYieldInstruction
	{
		private float endTime;
		private readonly StatsPanel statsPanel;

		public WaitForStatsFinishOrSeconds(float seconds, StatsPanel statsPanel)
		{
			endTime = Time.time + seconds;
			this.statsPanel = statsPanel;
		}

		public override bool keepWaiting
		{
			get { return statsPanel.Finish == false && (Time.time < endTime); }
		}
	}
}
