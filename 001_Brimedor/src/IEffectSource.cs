/*
 * Read-only view of where an effect comes from: its place, side and bonuses.
 */
using TrollsModel;
using UnityEngine;

public interface IEffectSource
{
	Unit Unit { get; }

	Vector2 Position { get; }

	Vector2 Grid { get; }

	UnitSide Side { get; }

	UnitSide EnemySide { get; }

	float DamageBonus { get; }

	Facing Facing { get; }

	float CriticalChance { get; }
}
