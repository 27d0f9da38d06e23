/*
 * Read-only view of an effect's target, which can span several units.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IEffectTarget
{
	Unit Unit { get; }

	IList<Unit> Units { get; }

	Vector2 Position { get; }

	bool HasTarget { get; }

	int UnitCount { get; }

	Vector2 Grid { get; }
}
