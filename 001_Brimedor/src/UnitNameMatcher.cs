/*
 * Matches units with exactly the given name that are targetable, limited to one side unless the
 * side is None; it always reports First selection, and MoveTo and Ignore do nothing.
 */
using TrollsModel.Rules;
using UnityEngine;
using System.Collections.Generic;

public class UnitNameMatcher : IUnitMatcher
{
    public UnitNameMatcher(UnitSide side, string name)
    {
        Side = side;
        Name = name;
    }

    public string Name { get; private set; }
    public UnitSide Side { get; private set; }
    public TargetingSelectionType Selection { get { return TargetingSelectionType.First; } }

    public bool Match(Unit unit)
    {
        return (Side == UnitSide.None || Side == unit.Side) && unit.Name == Name && unit.Targetable;
    }

    public void MoveTo(Vector2 position) { }
    public void Ignore(IEnumerable<Unit> units) { }
}
