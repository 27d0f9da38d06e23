/*
 * Picks out units by side and targeting selection, can be moved to a position, and can exclude
 * given units.
 */
using System.Collections.Generic;
using TrollsModel.Rules;
using UnityEngine;

public interface IUnitMatcher
{
	bool Match(Unit unit);

	void MoveTo(Vector2 position);

	void Ignore(IEnumerable<Unit> units);

	UnitSide Side { get; }

	TargetingSelectionType Selection { get; }
}
