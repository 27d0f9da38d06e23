/*
 * Decides whether an entity's bounds rectangle overlaps a fixed rectangle given at construction.
 * Match ignores the grid flag and the selection type, which are only stored for callers, and
 * ToString prints the rectangle.
 */
using UnityEngine;
using TrollsModel.Rules;

public class SquareEntityMatcher : IEntityMatcher
{
    public SquareEntityMatcher(Rect bounds, bool inGrid, TargetingSelectionType selection)
    {
        Bounds = bounds;
        InGrid = inGrid;
        Selection = selection;
    }

    public Rect Bounds { get; private set; }
    public bool InGrid { get; private set; }
    public TargetingSelectionType Selection { get; private set; }

    public bool Match(Entity entity)
    {
        return entity.Bounds.Overlaps(Bounds);
    }

    public override string ToString()
    {
        return Bounds.ToString();
    }
}
