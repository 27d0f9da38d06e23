/*
 * Resolves an effect's target from a TargetingRule, with FindTarget dispatching on the rule's
 * mode. The Area, All, TriLane and Range modes query the stage registry with a matcher built from
 * side, selection and, for some modes, categories and ignored units, and ToEffectTarget wraps the
 * units found. The position modes snap a point to the stage grid and return a
 * PositionEffectTarget. A null rule or the Default mode returns the incoming target unchanged, and
 * an unrecognised mode logs an error and does the same.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

// ReSharper disable once CheckNamespace
public static class Targeting
{
    public static IEffectTarget FindTarget(IEffectSource source, TargetingRule targeting, IEnumerable<Unit> ignoreUnits)
    {
        // The starting target is NoEffectTarget.Default, so a null rule, the Default mode, or any
        // fallback to the incoming target yields no target.
        return FindTarget(source, NoEffectTarget.Default, targeting, ignoreUnits);
    }

    public static IEffectTarget FindTarget(IEffectSource source, IEffectTarget target, TargetingRule targeting,
        IEnumerable<Unit> ignoreUnits)
    {
        if (targeting == null)
        {
            return target;
        }

        switch (targeting.Mode)
        {
            case TargetingType.Area:
                return FindArea(source, target, targeting, ignoreUnits);
            case TargetingType.All:
                return FindAll(source, targeting);
            case TargetingType.TriLane:
                return FindTriLane(source, targeting, ignoreUnits);
            case TargetingType.Range:
                return FindInRange(source, targeting, ignoreUnits);
            case TargetingType.RandomOffset:
                return FindRandomOffset(source, target, targeting);
            case TargetingType.Grid:
                return FindInGrid(source, target, targeting);
            case TargetingType.Self:
                return FindSelf(source, target);
            case TargetingType.SpellLane:
                // Only the y of the target's position matters, because FindSpellLane overwrites x.
                return FindSpellLane(target.Position, targeting);          
            case TargetingType.Default:
                return target;
        }

        Log.Error("GameEffect", ErrorCode.GameEffect_UnknownTargetingType, "Unknown TargetingType " + targeting.Mode);
        return target;
    }

    private static IEffectTarget FindSelf(IEffectSource source, IEffectTarget originalTarget)
    {
        // Without a source unit, the incoming target is kept.
        return source.Unit == null 
            ? originalTarget 
            : source.Unit.Target;
    }

    private static UnitSide FindTargetingSide(IEffectSource source, TargetingRule targeting)
    {
        // Any side setting other than Friendly selects the source's enemy side.
        return targeting.Side == UnitSideTargeting.Friendly ? source.Side : source.EnemySide;
    }

    private static TargetingSelectionType FindTargetingSelection(IEffectSource source, TargetingRule targeting)
    {
        if (targeting.Selection != TargetingSelectionType.First)
        {
            return targeting.Selection;
        }

        // First is resolved from the source unit's facing: a unit facing right selects Left, and
        // any other facing selects Right. This path reads source.Unit.
        return source.Unit.Facing == Facing.Right
            ? TargetingSelectionType.Left
            : TargetingSelectionType.Right;
    }

    private static IEffectTarget FindArea(IEffectSource source, IEffectTarget target, TargetingRule targeting,
        IEnumerable<Unit> ignoreUnits)
    {
        if (targeting.CenterAt == RelativeTargetingType.Target && !target.HasTarget)
        {
            // we don't have a target to use as a center
            return NoEffectTarget.Default;
        }

        var targetingSide = FindTargetingSide(source, targeting);
        var targetingSelection = FindTargetingSelection(source, targeting);
        // The center is snapped to the grid for matching, but ToEffectTarget receives the raw
        // center.
        var center = targeting.CenterAt == RelativeTargetingType.Target ? target.Position : source.Position;

        var normalizedCenter = PausableSingleton<Stage>.Instance.AlignAndClampToGridCell(center,
            targeting.ColumnLock, targeting.RowLock);

        var matcher = Matchers.CreateAreaMatcher(source, normalizedCenter, targeting.Width, targeting.Height,
            targetingSide, targetingSelection, targeting.Categories, ignoreUnits);

        var units = PausableSingleton<Stage>.Instance.Registry.FindUnits(matcher).ToList();
        var effectTarget = ToEffectTarget(units, targeting, center);

        // When nothing matched, a source-centered area falls back to the source's position.
        // Otherwise it falls back to the original target if that has one, else it stays empty.
        if (!effectTarget.HasTarget)
        {
            if (targeting.CenterAt == RelativeTargetingType.Source)
            {
                effectTarget = new PositionEffectTarget(source.Position);
            }
            else if (target.HasTarget)
            {
                effectTarget = target;
            }
        }

        return effectTarget;
    }

    /// <summary>
    /// Zero units give no target, and several give a UnitListEffectTarget around center. For one
    /// unit, ground targeting returns a point at its front edge. Otherwise a zero center, which
    /// Range, TriLane and All pass, returns the unit's own target, and any other center wraps the
    /// single unit in a list.
    /// </summary>
    private static IEffectTarget ToEffectTarget(IList<Unit> units, TargetingRule targeting, Vector2 center)
    {
        switch (units.Count)
        {
            case 0:
                return NoEffectTarget.Default;
            case 1:
                if (targeting.GroundTarget)
                {
                    return ToGroundTarget(units[0]);
                }
                else 
                {
                    return center == Vector2.zero 
                        ? units[0].Target 
                        : new UnitListEffectTarget(units, center);
                }
                
            default:
                return new UnitListEffectTarget(units, center);
        }
    }

    /// <summary>
    /// Shifts x by half the unit's width toward its facing. For example, a unit at x=10 with width
    /// 2 gives x=9 when facing left and x=11 for any other facing.
    /// </summary>
    private static IEffectTarget ToGroundTarget(Unit unit)
    {
        var position = unit.Position;
        if (unit.Facing == Facing.Left)
        {
            position.x -= unit.Size.x/2;
        }
        else
        {
            position.x += unit.Size.x/2;
        }

        return new PositionEffectTarget(position);
    }

    private static IEffectTarget FindInRange(IEffectSource source, TargetingRule targeting,
        IEnumerable<Unit> ignoreUnits)
    {
        var targetingSide = FindTargetingSide(source, targeting);
        var targetingSelection = FindTargetingSelection(source, targeting);
        // The range matcher receives the whole rule, while the area and tri-lane matchers get only
        // selected fields.
        var rangeMatcher = Matchers.CreateRangeMatcher(source, targeting, targetingSide, targetingSelection, ignoreUnits);
        var units = PausableSingleton<Stage>.Instance.Registry.FindUnits(rangeMatcher).ToList();

        return ToEffectTarget(units, targeting, Vector2.zero);
    }

    private static IEffectTarget FindTriLane(IEffectSource source, TargetingRule targeting,
        IEnumerable<Unit> ignoreUnits)
    {
        var targetingSide = FindTargetingSide(source, targeting);
        var targetingSelection = FindTargetingSelection(source, targeting);
        // Passes source.Unit rather than the source itself, so this mode relies on the source
        // having a unit.
        var matcher = Matchers.CreateTrilaneRangeMatcher(source.Unit, targeting.BackRange, targeting.FrontRange,
            targetingSide, targetingSelection, targeting.Categories, ignoreUnits);
        var units = PausableSingleton<Stage>.Instance.Registry.FindUnits(matcher).ToList();

        return ToEffectTarget(units, targeting, Vector2.zero);
    }

    public static IEffectTarget FindSpellLane(Vector2 position, TargetingRule targeting)
    {
        // The caller's x is discarded, so only its y reaches the grid alignment together with the
        // rule's column and row locks.
        position.x = -9999f;
        var normalizedEndPoint = PausableSingleton<Stage>.Instance.AlignAndClampToGridCell(
            position, targeting.ColumnLock, targeting.RowLock);

        return new PositionEffectTarget(normalizedEndPoint);
    }
    
    private static IEffectTarget FindInGrid(IEffectSource source, IEffectTarget target, TargetingRule targeting)
    {
        if (targeting.CenterAt == RelativeTargetingType.Target && !target.HasTarget)
        {
            // we don't have a target to use as center
            return NoEffectTarget.Default;
        }

        // Width is rounded up to a whole column count, and cells are scanned row by row around a
        // center moved FrontRange columns along x. For example, Width 2.5 and Height 3 give 3
        // columns, halves of 1 and 1, offsets -1..1 on both axes, and 9 cells. An even width such
        // as 4 gives offsets -2..1.
        var rangeWidth = Mathf.CeilToInt(targeting.Width);
        var halfWidth = rangeWidth / 2;
        var halfHeight = targeting.Height / 2;
        var totalCells = targeting.Height * rangeWidth;
        var gridCells = new Vector2[totalCells];
        var index = 0;

        var center = targeting.CenterAt == RelativeTargetingType.Target ? target.Grid : source.Grid;
        var usedCenter = new Vector2(center.x + targeting.FrontRange, center.y);

        for (var row = 0; row < targeting.Height; row++)
        {
            var rowOffset = row - halfHeight;

            for (var column = 0; column < rangeWidth; column++)
            {
                var columnOffset = column - halfWidth;

                var worldPosition = new Vector2(usedCenter.x + columnOffset, usedCenter.y + rowOffset);
                worldPosition = PausableSingleton<Stage>.Instance.AlignAndClampToGridCell(worldPosition, true, true);

                var gridPosition = worldPosition.ToGrid();

                // When CheckReserved is set, reserved cells are skipped, so fewer than totalCells
                // slots may be filled, and index counts only the filled ones.
                if (targeting.CheckReserved && PausableSingleton<Stage>.Instance.Registry.IsReserved(gridPosition))
                {
                    continue;
                }

                gridCells[index].x = gridPosition.x;
                gridCells[index].y = gridPosition.y;
                index++;
            }
        }

        // Index now points at the last filled cell, and -1 means no cell was kept, for example
        // when Height is 0 or every cell was reserved.
        index--;

        if (index < 0)
        {
            return NoEffectTarget.Default;
        }

        // Non-random selection returns the last cell scanned, at the highest row and column
        // offsets. Random picks uniformly among the filled cells, because the int Range overload
        // excludes its upper bound.
        if (targeting.Selection == TargetingSelectionType.Random)
        {
            index = Random.Range(0, index + 1);
        }

        return new PositionEffectTarget(gridCells[index]);
    }
    
    private static IEffectTarget FindRandomOffset(IEffectSource source, IEffectTarget target, TargetingRule targeting)
    {
        if (targeting.CenterAt == RelativeTargetingType.Target && !target.HasTarget)
        {
            // we don't have a target to use as center
            return NoEffectTarget.Default;
        }

        var center = targeting.CenterAt == RelativeTargetingType.Target ? target.Position : source.Position;
        // Picks a point in a Width by Height box around the center, then snaps it with the rule's
        // locks. For example, center (4,2) with Width 2 and Height 1 gives x in [3,5] and y in
        // [1.5,2.5].
        var halfWidth = targeting.Width/2f;
        var halfHeight = targeting.Height/2f;
        var randomX = Random.Range(center.x - halfWidth, center.x + halfWidth);
        var randomY = Random.Range(center.y - halfHeight, center.y + halfHeight);

        var randomWorldPosition = new Vector2(randomX, randomY);
        var randomWorldPositionNormalized = PausableSingleton<Stage>.Instance.AlignAndClampToGridCell(
            randomWorldPosition, targeting.ColumnLock, targeting.RowLock);

        return new PositionEffectTarget(randomWorldPositionNormalized);
    }

    private static IEffectTarget FindAll(IEffectSource source, TargetingRule targeting)
    {
        var targetingSide = FindTargetingSide(source, targeting);
        var targetingSelection = FindTargetingSelection(source, targeting);
        // Matches units by side and selection only, so categories and ignored units play no part
        // here.
        var matcher = Matchers.CreateSideMatcher(targetingSide, targetingSelection);
        var units = PausableSingleton<Stage>.Instance.Registry.FindUnits(matcher).ToList();

        return ToEffectTarget(units, targeting, Vector2.zero);
    }

}
