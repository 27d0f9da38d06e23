/*
 * Progress bar kinds as bit flags, each a separate power of two.
 */
using System;

[Flags]
public enum ProgressBarType
{
	Progress = 1,
	BossHealth = 2,
	GatherMoonstone = 4,
	Heal = 8,
	Timer = 16,
	Off = 32,
	Round = 64
}
