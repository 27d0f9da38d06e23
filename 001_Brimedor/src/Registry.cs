/*
 * Keeps the live battle roster: units sorted into troll, viking and other lists, in-flight
 * projectiles, corpse and effect objects, and a map from grid cell to the unit occupying it. Add
 * and Remove file each entity by its runtime type. Remove also frees the unit's cell and queues
 * its object as a corpse, while projectiles go back to the pool. Targeting queries take a matcher
 * whose Side picks the list and whose Selection picks the first, a random, the leftmost, the
 * rightmost or all matches. Reserve and IsReserved manage the cell map, and Clear tears everything
 * down.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;

public class Registry
{
    /// <summary>
    /// Holds units that are neither trolls nor vikings. FindUnits() enumerates them after both
    /// sides, and Remove and Clear empty it, but no matcher-based query reads it.
    /// </summary>
    private readonly List<Unit>     tiles       = new List<Unit>(10);
    private readonly List<Viking>   vikings     = new List<Viking>(10);
    private readonly List<Troll>    trolls      = new List<Troll>(10);
    private readonly List<Projectile> projectiles   = new List<Projectile>();
    /// <summary>
    /// Game objects of removed units gather here until Clear destroys whichever still exist.
    /// </summary>
    private List<GameObject>        corpses;
	/// <summary>
	/// Effect objects registered through AddEffect, destroyed by Clear if still alive.
	/// </summary>
	private List<GameObject>        effects;

    /// <summary>
    /// Maps each occupied cell to its unit. A unit holds at most one entry because Reserve drops
    /// its previous cell, and the unit's ReservedGrid mirrors the key, with Vector2.zero meaning it
    /// holds none.
    /// </summary>
    private readonly Dictionary<Vector2, Unit> reservedGrids = new Dictionary<Vector2, Unit>();
    public Registry()
    {
        this.effects   = new List<GameObject>(100);
        this.corpses   = new List<GameObject>();
    }

    /// <summary>
    /// Shared empty results returned when a query matches nothing; these are the same instances for
    /// every caller and every registry, so adding to them would leak into all later empty results.
    /// </summary>
    private static readonly List<Unit>  EmptyUnitList = new List<Unit>();
    private static readonly List<Troll> EmptyTrollList = new List<Troll>();

    /// <summary>
    /// Hands out the live dictionary, so edits made through it skip Reserve and don't update any
    /// unit's ReservedGrid.
    /// </summary>
    public Dictionary<Vector2,Unit> ReservedGrids { get { return this.reservedGrids; } }

    /// <summary>
    /// Null is ignored. Troll is tested before Viking, and anything that is neither lands in the
    /// tiles list; the same unit added twice appears twice.
    /// </summary>
    public void Add(Unit entity)
    {
        if (entity != null)
        {
            if (entity is Troll)
                this.trolls.Add(entity as Troll);
            else if (entity is Viking)
                this.vikings.Add(entity as Viking);
            else
                this.tiles.Add(entity);
        }
    }


    public void Add(Projectile projectile)
    {
        this.projectiles.Add(projectile);
    }

    /// <summary>
    /// For a unit, its GameObject is queued as a corpse, its cell is released and it leaves its
    /// side's list. For a projectile, it leaves the list and its object returns to the pool keyed
    /// by its prefab. Other entities are ignored, and true is returned on every path.
    /// </summary>
    public bool Remove(Entity entity)
    {
        Unit unit = entity as Unit;
        if (unit != null)
        {
            this.corpses.Add(unit.GameObject);

            //clean up the pathfinder when units removed from registry
            if (!unit.ReservedGrid.Equals(Vector2.zero))
            {
                this.reservedGrids.Remove(unit.ReservedGrid);
                // Resetting to Vector2.zero marks the unit as holding no cell, so a later Reserve
                // won't try to remove a stale key.
                unit.ReservedGrid = Vector2.zero;
            }

            if (unit is Viking)
                this.vikings.Remove(unit as Viking);
            else if (unit is Troll)
                this.trolls.Remove(unit as Troll);
            else
                this.tiles.Remove(unit);

            return true;
        }

        var projectile = entity as Projectile;
        if (projectile != null)
        {
            this.projectiles.Remove(projectile);
            PoolService.Put(projectile.Desc.Prefab, projectile.GameObject);
        }
        return true;
    }

    /// <summary>
    /// Returns the internal list, not a copy; any change a caller makes alters the registry's
    /// roster.
    /// </summary>
    public List<Troll> FindTrolls()
    {
        return this.trolls;
    }

    /// <summary>
    /// Same as FindTrolls(): the live viking list is handed out.
    /// </summary>
    public List<Viking> FindVikings()
    {
        return this.vikings;
    }

    public List<Projectile> FindProjectiles()
    {
        return this.projectiles;
    }

    /// <summary>
    /// Lazily walks trolls, then vikings, then tiles by index, re-reading Count on each step, so
    /// the lists are read as they stand while the caller enumerates.
    /// </summary>
    public IEnumerable<Unit> FindUnits()
    {
        for (int i = 0; i < this.trolls.Count; ++i)
            yield return this.trolls[i];

        for (int i = 0; i < this.vikings.Count; ++i)
            yield return this.vikings[i];

        for (int i = 0; i < this.tiles.Count; ++i)
            yield return this.tiles[i];
    }

    /// <summary>
    /// Dispatches on the matcher's Selection; All and any unlisted value fall to the first match in
    /// list order. Null comes back when nothing matches.
    /// </summary>
    public Troll FindTroll(IUnitMatcher matcher)
    {
        switch (matcher.Selection)
        {
            case TargetingSelectionType.Random:
                return this.FindOneRandomTroll(matcher);
            case TargetingSelectionType.Left:
                return this.FindLeftmostTroll(matcher);
            case TargetingSelectionType.Right:
                return this.FindRightmostTroll(matcher);
            default:
                return this.FindOneTroll(matcher);
        }
    }

    /// <summary>
    /// Same dispatch as FindTroll, over the viking list.
    /// </summary>
    public Viking FindViking(IUnitMatcher matcher)
    {
        switch (matcher.Selection)
        {
            case TargetingSelectionType.Random:
                return this.FindOneRandomViking(matcher);
            case TargetingSelectionType.Left:
                return this.FindLeftmostViking(matcher);
            case TargetingSelectionType.Right:
                return this.FindRightmostViking(matcher);
            default:
                return this.FindOneViking(matcher);
        }
    }

    /// <summary>
    /// Builds results eagerly. All copies every non-null match into a new list, while the
    /// single-unit selections wrap their hit in a one-element list or return the shared empty list.
    /// </summary>
    public IEnumerable<Troll> FindTrolls(IUnitMatcher matcher)
    {
        switch (matcher.Selection)
        {
            case TargetingSelectionType.All:
                var trollList = new List<Troll>(this.trolls.Count);
                var trollEnumerator = this.trolls.GetEnumerator();
                Troll troll = null;
                while (trollEnumerator.MoveNext())
                {
                    troll = trollEnumerator.Current;
                    if (troll != null && matcher.Match(troll))
                        trollList.Add(troll);
                }
                return trollList;
            case TargetingSelectionType.Random:
                var randomTroll = this.FindOneRandomTroll(matcher);
                return randomTroll == null ? EmptyTrollList : new List<Troll> {randomTroll};
            case TargetingSelectionType.Left:
                var leftmostTroll = this.FindLeftmostTroll(matcher);
                return leftmostTroll == null ? EmptyTrollList : new List<Troll> { leftmostTroll };
            case TargetingSelectionType.Right:
                var rightmostTroll = this.FindRightmostTroll(matcher);
                return rightmostTroll == null ? EmptyTrollList : new List<Troll> { rightmostTroll };
            default:
                var unit = this.FindOneTroll(matcher);
                return unit == null ? EmptyTrollList : new List<Troll> {unit};
        }
    }

    /// <summary>
    /// Unlike FindTrolls this is an iterator: nothing runs until enumeration, and each new
    /// enumeration re-runs the search, so a Random selection may yield a different viking each
    /// time. The single-unit branches test their result through its bool conversion before
    /// yielding.
    /// </summary>
    public IEnumerable<Viking> FindVikings(IUnitMatcher matcher)
    {
        switch (matcher.Selection)
        {
            case TargetingSelectionType.All:
                var enumerator = this.vikings.GetEnumerator();
                Viking viking = null;
                while (enumerator.MoveNext())
                {
                    viking = enumerator.Current;
                    if (viking == null || !matcher.Match(viking))
                        continue;

                    yield return viking;
                }
                break;
            case TargetingSelectionType.Random:
                var unit = this.FindOneRandomViking(matcher);
                if (unit)
                    yield return unit;
                break;
            case TargetingSelectionType.Left:
                var leftmost = this.FindLeftmostViking(matcher);
                if (leftmost)
                    yield return leftmost;
                break;
            case TargetingSelectionType.Right:
                var rightmost = this.FindRightmostViking(matcher);
                if (rightmost)
                    yield return rightmost;
                break;
            default:
                var firstViking = this.FindOneViking(matcher);
                if (firstViking)
                    yield return firstViking;
                break;
        }
    }

    /// <summary>
    /// Side decides which list is searched; a side other than Trolls or Vikings yields the shared
    /// empty list, so tile units are never returned here.
    /// </summary>
    public IEnumerable<Unit> FindUnits(IUnitMatcher matcher)
    {
        switch (matcher.Side)
        {
            case UnitSide.Trolls:
                return FindTrolls(matcher).Cast<Unit>();
            case UnitSide.Vikings:
                return FindVikings(matcher).Cast<Unit>();
            default:
                return EmptyUnitList;
        }
    }

    private Troll FindOneTroll(IUnitMatcher matcher)
    {
        // FirstOrDefault runs matcher.Match on each troll in list order and yields null when none
        // matches.
        return this.trolls.FirstOrDefault(matcher.Match);
    }

    private Viking FindOneViking(IUnitMatcher matcher)
    {
        var enumerator = this.vikings.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var viking = enumerator.Current;
            if (viking != null && matcher.Match(viking))
                return viking;
        }
        return null;
    }

    private Viking FindOneRandomViking(IUnitMatcher matcher)
    {
        // Collects every match, then the int overload of Random.Range picks an index from 0 up to
        // Count minus 1; three matches give index 0, 1 or 2 with equal chance.
        var units = this.vikings.Where(matcher.Match).ToList();
        return units.Count == 0 ? null : units[Random.Range(0, units.Count)];
    }

    private Troll FindOneRandomTroll(IUnitMatcher matcher)
    {
        var units = this.trolls.Where(matcher.Match).ToList();
        return units.Count == 0 ? null : units[Random.Range(0, units.Count)];
    }

    /// <summary>
    /// Scans for the smallest Position.x among non-null matches. The strict comparison keeps the
    /// earliest unit on ties: trolls at x 3, 1 and 1 return the first of the x=1 pair. Starting
    /// from float.MaxValue lets the first match win at once, and null is returned when nothing
    /// matches.
    /// </summary>
    public Troll FindLeftmostTroll(IUnitMatcher matcher)
    {
        var mostLeftX = float.MaxValue;
        Troll leftUnit = null;
        Troll current = null;

        var enumerator = this.trolls.GetEnumerator();
        while (enumerator.MoveNext())
        {
            current = enumerator.Current;
            if (current == null || !matcher.Match(current))
                continue;

            var unitX = current.Position.x;
            if (unitX >= mostLeftX)
                continue;

            leftUnit = current;
            mostLeftX = unitX;
        }
        return leftUnit;
    }
    /// <summary>
    /// Viking counterpart of FindLeftmostTroll, with the same tie and empty rules.
    /// </summary>
    public Viking FindLeftmostViking(IUnitMatcher matcher)
    {
        var mostLeftX = float.MaxValue;
        Viking leftUnit = null;
        Viking current = null;

        var enumerator = this.vikings.GetEnumerator();
        while (enumerator.MoveNext())
        {
            current = enumerator.Current;
            if (current == null || !matcher.Match(current))
                continue;

            var unitX = current.Position.x;
            if (unitX >= mostLeftX)
                continue;

            leftUnit = current;
            mostLeftX = unitX;
        }
        return leftUnit;
    }

    /// <summary>
    /// Mirror of the leftmost search: the largest x wins, starting from float.MinValue, and the
    /// &lt;= test keeps the earliest unit on ties.
    /// </summary>
    private Troll FindRightmostTroll(IUnitMatcher matcher)
    {
        var mostRightX = float.MinValue;
        Troll rightUnit = null;
        Troll current = null;

        var enumerator = this.trolls.GetEnumerator();
        while (enumerator.MoveNext())
        {
            current = enumerator.Current;
            if (current == null || !matcher.Match(current))
                continue;

            var unitX = current.Position.x;
            if (unitX <= mostRightX)
                continue;

            rightUnit = current;
            mostRightX = unitX;
        }
        return rightUnit;
    }

    /// <summary>
    /// Viking counterpart of FindRightmostTroll.
    /// </summary>
    private Viking FindRightmostViking(IUnitMatcher matcher)
    {
        var mostRightX = float.MinValue;
        Viking rightUnit = null;
        Viking current = null;

        var enumerator = this.vikings.GetEnumerator();
        while (enumerator.MoveNext())
        {
            current = enumerator.Current;
            if (current == null || !matcher.Match(current))
                continue;

            var unitX = current.Position.x;
            if (unitX <= mostRightX)
                continue;

            rightUnit = current;
            mostRightX = unitX;
        }
        return rightUnit;
    }

    /// <summary>
    /// True when any unit holds the cell, including the one asking.
    /// </summary>
    public bool IsReserved(Vector2 grid)
    {
        return this.reservedGrids.ContainsKey(grid);
    }

    /// <summary>
    /// True only when a reserving unit is found for the cell and its rule has a tile part with
    /// BlockFlatProjectileTargeting set; cells held by units without a tile rule never block.
    /// </summary>
    public bool BlocksFlatProjectileTargeting(Vector2 grid)
    {
        var unit = this.reservedGrids.TryGetValue(grid);
        return unit != null && unit.UnitRule.Tile != null && unit.UnitRule.Tile.BlockFlatProjectileTargeting;
    }

    /// <summary>
    /// Claims grid for unit. It does nothing when any unit already holds the cell, this one
    /// included, or when the unit doesn't reserve grids. Otherwise the previous cell is released
    /// first, so moving a unit from (2,3) to (3,3) removes key (2,3) and maps (3,3) to it.
    /// </summary>
    public void Reserve(Vector2 grid, Unit unit)
    {
        if (IsReserved(grid))
        {
            return;
        }
            
        if (!unit.ReservesGrid)
        {
            return;
        }
        // A unit whose ReservedGrid is Vector2.zero is treated as holding no cell, so nothing is
        // removed.
        if (!unit.ReservedGrid.Equals(Vector2.zero))
        {
            this.reservedGrids.Remove(unit.ReservedGrid);
        }
        this.reservedGrids[grid] = unit;
        unit.ReservedGrid = grid;
    }

    /// <summary>
    /// For each unit, hands its settings back to the pool under its rule, takes it off the stage,
    /// then destroys its object. The list is cleared only after the loop, so indices stay valid
    /// throughout.
    /// </summary>
    private void ClearUnitList<T>(List<T> units) where T : Unit
    {
        for (int i = 0; i < units.Count; i++)
        {
			PoolService.Put(units[i].UnitRule, units[i].Settings);
			units[i].RemoveUnitFromStage();
            PoolService.Destroy(units[i].GameObject);
        }
        units.Clear();
    }

    /// <summary>
    /// Resets in order: pooled projectiles, each unit list, reservations, then corpses and effects.
    /// Corpses and effects go through Unity's bool conversion, so objects already destroyed
    /// elsewhere are skipped.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < this.projectiles.Count; i++)
        {
			PoolService.Put(this.projectiles[i].Desc.Prefab, this.projectiles[i].GameObject);
        }
        this.projectiles.Clear();

        this.ClearUnitList(this.trolls);
        this.ClearUnitList(this.vikings);
        this.ClearUnitList(this.tiles);
        this.reservedGrids.Clear();

		for (int i = 0; i < this.corpses.Count; ++i)
			if (this.corpses[i])
				PoolService.Destroy(this.corpses[i]);
		this.corpses.Clear();

		for (int i = 0; i < this.effects.Count; ++i)
			if (this.effects[i])
				PoolService.Destroy(this.effects[i]);
		this.effects.Clear();
	}

	public void AddEffect(GameObject effect)
	{
		this.effects.Add(effect);
	}
	/// <summary>
	/// Drops one entry by reference without destroying the object.
	/// </summary>
	public void RemoveEffect(GameObject effect)
	{
		this.effects.Remove(effect);
    }
}
