/*
 * Builds unit filters for ability targeting. UnitSideMatcher accepts a unit by side,
 * targetability, required categories, ignored units and ignored lanes. SquareUnitMatcher also
 * requires the unit's bounds to overlap a rectangle, which MoveTo can recenter. Matchers holds six
 * shared preset side matchers. It also builds rectangle matchers for a lane range, for three
 * lanes, for an area, or for grid cells, where each lane row is one unit tall and centered on the
 * row's y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class UnitSideMatcher : IUnitMatcher
{
    private readonly List<string> mTagToCheck;
    private readonly List<string> mCategories;
    /// <summary>
    /// Not readonly, because Ignore can replace the whole set after construction.
    /// </summary>
    private IEnumerable<Unit> mIgnoredUnits;
    private readonly IEnumerable<int> mIgnoredLanes;
    private readonly UnitSide mSide;
    private readonly TargetingSelectionType mSelection;

    /// <summary>
    /// Any filter left null is not applied, and side None accepts both sides.
    /// </summary>
    public UnitSideMatcher(UnitSide side, TargetingSelectionType selection, List<string> categories = null, IEnumerable<Unit> hitUnits = null, IEnumerable<int> ignoredLanes = null)
    {
        mSide = side;
        mSelection = selection;
        mCategories = categories;
        mIgnoredUnits = hitUnits;
        mIgnoredLanes = ignoredLanes;
    }
    
    public List<string> Categories
    {
        get { return mCategories; }
    }

    public IEnumerable<Unit> IgnoredUnits
    {
        get { return mIgnoredUnits; }
    }

    public IEnumerable<int> IgnoredLanes
    {
        get { return mIgnoredLanes; }
    }

    public UnitSide Side
    {
        get { return mSide; }
    }

    public TargetingSelectionType Selection
    {
        get { return mSelection; }
    }

    /// <summary>
    /// All conditions must hold. A null ignore list or lane list skips its check, and a lane is
    /// compared by the unit's grid row cast to int.
    /// </summary>
    public virtual bool Match(Unit unit)
    {
        return
            (mSide == UnitSide.None || mSide == unit.Side) &&
            unit.Targetable &&
            MatchCategories(unit) &&
            (mIgnoredUnits == null || !mIgnoredUnits.Contains(unit)) &&
            (mIgnoredLanes == null || !mIgnoredLanes.Contains((int)unit.Grid.y));
    }

    /// <summary>
    /// Requires every listed category on the unit: a list {A, B} matches a unit with A, B and C but
    /// not one with only A. A unit with no category list fails whenever a list is set, even an
    /// empty one.
    /// </summary>
    private bool MatchCategories(Unit unit)
    {
        if (mCategories == null)
        {
            return true;
        }
        var unitCategories = unit.UnitRule.Categories;

        if (unitCategories == null)
        {
            return false;
        }

        bool hasAllCategories = true;
        for (int i = 0; i < mCategories.Count; ++i)
        {
            var category = mCategories[i];
            if (!unitCategories.Contains(category))
            {
                hasAllCategories = false;
                break;
            }
        }
        return hasAllCategories;
    }

    public virtual void MoveTo(Vector2 position)
    {
        // nothing
    }

    /// <summary>
    /// Replaces the ignored units rather than adding to them. The presets in Matchers are shared
    /// instances, so calling this on one changes it for every holder.
    /// </summary>
    public void Ignore(IEnumerable<Unit> units)
    {
        mIgnoredUnits = units;
    }

    /// <summary>
    /// Produces text such as All_Trolls[A, B]; the trailing ", " is cut by shortening the builder
    /// by two characters.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(Selection).Append('_').Append(Side);
        if (Categories != null && Categories.Count > 0)
        {
            sb.Append("[");
            for (int i = 0; i < Categories.Count; ++i)
            {
                sb.Append(Categories[i]).Append(", ");
            }
            sb.Length -= 2;
            sb.Append("]");
        }
        return sb.ToString();
    }
}

/// <summary>
/// Narrows the base filter to units whose bounds overlap a rectangle.
/// </summary>
public class SquareUnitMatcher : UnitSideMatcher
{
    private readonly IEffectSource source;

    private Rect bounds;

    public SquareUnitMatcher(IEffectSource source, Rect bounds, UnitSide side, TargetingSelectionType selection, List<string> categories, IEnumerable<Unit> ignoredUnits)
        : base(side, selection, categories, ignoredUnits)
    {
        this.source = source;
        this.bounds = bounds;
    }

    public Rect Bounds
    {
        get { return bounds; }
    }

    /// <summary>
    /// The overlap test runs first, so units outside the rectangle skip the list lookups.
    /// </summary>
    public override bool Match(Unit unit)
    {
        return unit.Bounds.Overlaps(bounds) && base.Match(unit);
    }

    /// <summary>
    /// Setting center keeps the rectangle's width and height and only moves it.
    /// </summary>
    public override void MoveTo(Vector2 position)
    {
        bounds.center = position;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(base.ToString()).Append('_').Append(bounds);
        return sb.ToString();
    }
}

/// <summary>
/// The presets are static shared instances with no categories and no ignore lists.
/// </summary>
public static class Matchers
{
    public static readonly UnitSideMatcher AllUnitsInGridMatcher = new UnitSideMatcher(UnitSide.None, TargetingSelectionType.All, null, null);
    public static readonly UnitSideMatcher AllVikingsInGridMatcher = new UnitSideMatcher(UnitSide.Vikings, TargetingSelectionType.All, null, null);
    public static readonly UnitSideMatcher AllTrollsInGridMatcher = new UnitSideMatcher(UnitSide.Trolls, TargetingSelectionType.All, null, null);

    public static readonly UnitSideMatcher LeftmostUnitInGridMatcher = new UnitSideMatcher(UnitSide.None, TargetingSelectionType.Left, null, null);
    public static readonly UnitSideMatcher LeftmostVikingInGridMatcher = new UnitSideMatcher(UnitSide.Vikings, TargetingSelectionType.Left, null, null);
    public static readonly UnitSideMatcher LeftmostTrollInGridMatcher = new UnitSideMatcher(UnitSide.Trolls, TargetingSelectionType.Left, null, null);

    /// <summary>
    /// Returns a shared preset, not a new matcher. Any selection other than Left gets an All
    /// preset, and any side other than Vikings or Trolls gets the both-sides preset.
    /// </summary>
    public static UnitSideMatcher CreateSideMatcher(UnitSide side, TargetingSelectionType selection)
    {
        switch (selection)
        {
            default:
                switch (side)
                {
                    case UnitSide.Vikings:
                        return AllVikingsInGridMatcher;
                    case UnitSide.Trolls:
                        return AllTrollsInGridMatcher;
                    default:
                        return AllUnitsInGridMatcher;
                }
            case TargetingSelectionType.Left:
                switch (side)
                {
                    case UnitSide.Vikings:
                        return LeftmostVikingInGridMatcher;
                    case UnitSide.Trolls:
                        return LeftmostTrollInGridMatcher;
                    default:
                        return LeftmostUnitInGridMatcher;
                }
        }
    }

    public static SquareUnitMatcher CreateRangeMatcher(IEffectSource source, TargetingRule targeting, UnitSide side, TargetingSelectionType selection, IEnumerable<Unit> ignoreUnits = null)
    {
        float backDistance = targeting.BackRange;
        float frontDistance = targeting.FrontRange;

        // The rectangle is one row tall and centered on the source's y.
        float y = source.Position.y - 0.5f;
        // The range runs from back to front in the facing direction. From x 5 with back 1 and
        // front 4, facing right gives x 6 to 9, and facing left gives x 1 to 4.
        float x = source.Facing == Facing.Right ? source.Position.x + backDistance : source.Position.x - frontDistance;
        float width = frontDistance - backDistance;

        if (targeting.FlatProjectile)
        {
            var pos = (Vector2)source.Grid;
            int fpWidth = Mathf.RoundToInt(width);
            var registry = Stage.Instance.Registry;
            
            // Walks cells outward from the source's grid cell. The first cell that blocks flat
            // projectiles cuts the range so it ends at that cell, and the blocking cell stays in
            // range. Facing right from x 5 with back 0 and front 4, a block at x 7 gives width 2,
            // covering 5 to 7. Facing left, x becomes 5 - 0 - 2 = 3.
            for (int index = 1; index <= fpWidth; ++index)
            {
                pos.x = source.Grid.x + (source.Facing == Facing.Right ? index : -index);
                bool isBlocked = registry.BlocksFlatProjectileTargeting(pos);
                
                if (isBlocked)
                {
                    width = index;
                    if (source.Facing != Facing.Right)
                    {
                        x = source.Position.x - backDistance - index;
                    }
                    break;
                }
            }
        }

        var bounds = new Rect(x, y, width, 1);

        return CreateBoundsMatcher(source, bounds, side, selection, targeting.Categories, ignoreUnits);
    }

    /// <summary>
    /// Same horizontal range as CreateRangeMatcher, but three rows tall and centered on the unit's
    /// row, so the lanes above and below are included. No flat-projectile cut is applied.
    /// </summary>
    public static SquareUnitMatcher CreateTrilaneRangeMatcher(Entity unit, float backRange, float frontRange, UnitSide side, TargetingSelectionType selection, List<string> categories, IEnumerable<Unit> ignoreUnits)
    {
        float y = unit.Position.y - 1.5f;
        float x = unit.Facing == Facing.Right ? unit.Position.x + backRange : unit.Position.x - frontRange;
        float width = frontRange - backRange;

        var bounds = new Rect(x, y, width, 3);

        return CreateBoundsMatcher(unit.Source, bounds, side, selection, categories, ignoreUnits);
    }

    /// <summary>
    /// Centers the rectangle on center: center (4, 2) with size 2 by 1 covers x 3 to 5 and y 1.5 to
    /// 2.5.
    /// </summary>
    public static SquareUnitMatcher CreateAreaMatcher(IEffectSource source, Vector2 center, float width, float height, UnitSide side, TargetingSelectionType selection, List<string> categories = null, IEnumerable<Unit> ignoreUnits = null)
    {
        float x = center.x - width/2;
        float y = center.y - height/2;
        Rect bounds = new Rect(x, y, width, height);

        return CreateBoundsMatcher(source, bounds, side, selection, categories, ignoreUnits);
    }

    /// <summary>
    /// Same rectangle as CreateAreaMatcher, but it builds an entity matcher with inGrid passed as
    /// false.
    /// </summary>
    public static SquareEntityMatcher CreateEntityAreaMatcher(IEffectSource source, Vector2 center, float width, float height, TargetingSelectionType selection)
    {
        float x = center.x - width/2;
        float y = center.y - height/2;
        Rect bounds = new Rect(x, y, width, height);

        return CreateEntityBoundsMatcher(source, bounds, false, selection);
    }

    /// <summary>
    /// Covers exactly the one cell centered on grid, with the default no-effect source.
    /// </summary>
    public static SquareUnitMatcher CreateGridMatcher(Vector2 grid, UnitSide side, TargetingSelectionType selection, List<string> categories, IEnumerable<Unit> ignoreUnits)
    {
        var bounds = new Rect(grid.x - 0.5f, grid.y - 0.5f, 1, 1);
        return CreateBoundsMatcher(NoEffectSource.Default, bounds, side, selection, categories, ignoreUnits);
    }

    /// <summary>
    /// The size is bottomRight minus topLeft, so (1, 1) to (3, 2) gives a 2 by 1 rectangle.
    /// </summary>
    public static SquareUnitMatcher CreateGridAreaMatcher(Vector2 topLeft, Vector2 bottomRight, UnitSide side, TargetingSelectionType selection, List<string> categories, IEnumerable<Unit> ignoreUnits)
    {
        var bounds = new Rect(topLeft, bottomRight - topLeft);
        return CreateBoundsMatcher(NoEffectSource.Default, bounds, side, selection, categories, ignoreUnits);
    }

    /// <summary>
    /// Every unit rectangle factory ends here, so SquareUnitMatcher is built in one place.
    /// </summary>
    private static SquareUnitMatcher CreateBoundsMatcher(IEffectSource source, Rect bounds, UnitSide side, TargetingSelectionType selection, List<string> categories, IEnumerable<Unit> ignoreUnits)
    {
        return new SquareUnitMatcher(source, bounds, side, selection, categories, ignoreUnits);
    }

    private static SquareEntityMatcher CreateEntityBoundsMatcher(IEffectSource source, Rect bounds, bool inGrid, TargetingSelectionType selection)
    {
        var result = new SquareEntityMatcher(bounds, inGrid, selection);
        
        if (source.Side != UnitSide.None)
        {
            
        }
        
        return result;
    }
}
