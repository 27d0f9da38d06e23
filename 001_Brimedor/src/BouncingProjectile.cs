/*
 * Moves a projectile along a parabolic lob toward a target, hits enemies in an area where it
 * lands, then relaunches it toward the leftmost enemy in range until its bounces are spent.
 * Initialize sets the side, damage stats, both matchers and the first flight time, and must run
 * before any update. Each frame PausableUpdate advances the arc through MoveLobbing; on landing
 * HitEnemies applies the rule's effects and MaybeBounce either re-aims through Bounce or calls
 * OnEndAchieved, which destroys the projectile and raises Destroyed. The unitsHit list is shared
 * by these steps, so each unit is hit at most once per Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class BouncingProjectile : Projectile
{
    public Transform Model;
    public float MaxHeight;
    public float MoveTime;
    public Facing MoveFacing;
    public float Offset;
    public Action Destroyed;

    private Vector3 localPosition;

    private float time;
    private int bouncesLeft;
    private float initY;
    private Vector2 initPosition;
    private Vector3 initModelPosition;

    /// <summary>
    /// Counter shared by all instances; each Awake takes the next value, so overlapping projectiles
    /// on the same row get distinct depths in GetZ.
    /// </summary>
    private static int gSortOrder;
    private int sortOrder;

    private IUnitMatcher unitMatcher;
    private SquareUnitMatcher bounceMatcher;

    [SerializeField]
    private EntityShadow shadow;

    public EntityShadow Shadow
    {
        get { return shadow; }
        set { shadow = value; }
    }

    private readonly List<Unit> unitsHit = new List<Unit>();

    private Unit Attacker { get; set; }
    private ProjectileRule Rule { get; set; }
    private Vector2 From { get; set; }
    private Vector2 To { get; set; }

    /// <summary>
    /// Records the model's starting local position so Initialize can put the model back there when
    /// the projectile is reused.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        sortOrder = gSortOrder++;
        if (Model != null)
        {
            initModelPosition = Model.localPosition;
        }
    }

    public override void Initialize(IEffectSource caster, IEffectTarget effectTarget, ApplySpawnRule spawn, int rowShift)
    {
        // The source is built after Side, DamageBonus, CriticalChance and MoveFacing are set
        // below, so it receives this caster's values.
        Side = caster.Side;
        EnemySide = caster.EnemySide;
        Rule = spawn.Projectile;
        if (caster.Unit != null)
        {
            Attacker = caster.Unit;
            DamageBonus = caster.Unit.DamageBonus;
            CriticalChance = caster.Unit.CriticalChance;
        }
        else
        {
            Attacker = null;
            DamageBonus = caster.DamageBonus;
            CriticalChance = caster.CriticalChance;
        }
        MoveFacing = spawn.Facing;
        source = new ProjectileEffectSource(this, Side, DamageBonus, CriticalChance, MoveFacing);
        To = effectTarget.Position;
        unitsHit.Clear();
        localPosition = Vector3.zero;
        time = 0;
        // MaybeBounce decrements before testing, so Bounces counts landings: with 3, the first
        // landing leaves 2 and bounces, the second leaves 1 and bounces, and the third reaches 0
        // and ends.
        bouncesLeft = Rule.Bounces;
        initY = 0;
        initPosition = Vector2.zero;
        if (Model)
        {
            Model.localPosition = initModelPosition;
        }

        // With a projectile point, x comes from that point while y stays at the projectile's own
        // transform height.
        if (Attacker && Attacker.ProjectilePoint)
        {
            initPosition = Transform.position;
            Vector3 Point = Attacker.ProjectilePoint.position;
            Position = new Vector2(Point.x, initPosition.y);
        }
        // Baseline height that a nonzero Offset eases the projectile away from in PausableUpdate.
        initY = Position.y;

        From = Transform.position;

        unitMatcher = Matchers.CreateAreaMatcher(
            Source,
            Position,
            Rule.Targeting.Width,
            Rule.Targeting.Height,
            EnemySide,
            Rule.Targeting.Selection
        );

        // Bounce targeting looks nowhere behind and up to 10 ahead, and the matcher is built to
        // pick a single unit.
        TargetingRule bounceRule = new TargetingRule()
        {
            BackRange = 0,
            FrontRange = 10
        };

        bounceMatcher = Matchers.CreateRangeMatcher(
            Source,
            bounceRule,
            EnemySide,
            TargetingSelectionType.One
        );

        From = Position;
        var distance = (To - From).magnitude;
        // Flight time is distance over speed with a floor: a distance of 6 at speed 4 gives 1.5
        // seconds unless LobbingMinTime is larger.
        MoveTime = Mathf.Max(distance / Rule.Speed, Constants.Instance.LobbingMinTime);
        MaxHeight = Constants.Instance.LobbingHeight;

        if (Model)
            localPosition = Model.localPosition;
    }

    /// <summary>
    /// Both matchers ignore every unit hit so far, so the next target and the next landing skip
    /// them; time is reset so MoveLobbing starts a fresh arc from the current position.
    /// </summary>
    private void Bounce()
    {
        unitMatcher.Ignore(unitsHit);
        bounceMatcher.Ignore(unitsHit);

        From = Position;

        Unit target = EnemySide == UnitSide.Trolls ?
            Stage.Instance.Registry.FindLeftmostTroll(bounceMatcher) :
            Stage.Instance.Registry.FindLeftmostViking(bounceMatcher);

        // we bounced in the void, we can fly a little bit without any unit collision detection
        To = target != null ? target.Position : From + (Vector2.right * 2);

        var distance = (To - From).magnitude;
        MoveTime = Mathf.Max(distance / Rule.Speed, Constants.Instance.LobbingMinTime);
        MaxHeight = Constants.Instance.LobbingHeight;
        time = 0;
    }

    /// <summary>
    /// Depth comes from the grid row, the projectile layer and this instance's sort order.
    /// </summary>
    protected override float GetZ(float gridX, float gridY)
    {
        return ZSorter.GetZ(gridY, (int)UnitLayer.Projectile, sortOrder);
    }

    protected override void PausableUpdate()
    {
        Facing = MoveFacing;

        if(Mathf.Abs(Offset) > Mathf.Epsilon)
        {
            // Eases y toward initY minus Offset by a fraction of the remaining gap that scales
            // with frame time.
            float goOffsetY = Mathf.Lerp(Position.y, initY - Offset, Time.deltaTime * 2);
            Position = new Vector2(Position.x, goOffsetY);
        }

        bool finished = MoveLobbing();
        if (!finished)
            return;

        // Reached only on a landing frame; the area matcher is moved to the landing point before
        // enemies are gathered.
        unitMatcher.MoveTo(Position);
        List<Unit> enemies = Stage.Instance.Registry.FindUnits(unitMatcher).ToList();
        // With nobody in the area no bounce is spent here, unless the flight time has run out.
        if (enemies.Count <= 0)
        {
            if (time > MoveTime)
                MaybeBounce();
            return;
        }

        HitEnemies(enemies);
        MaybeBounce();
    }

    private void MaybeBounce()
    {
        --bouncesLeft;
        if (bouncesLeft > 0)
        {
            Bounce();
        }
        else
        {
            OnEndAchieved();
        }
    }

    /// <summary>
    /// Returns whether the projectile counts as landed this frame; t runs from 0 to 1 over
    /// MoveTime, and time is advanced only after t and the height are computed.
    /// </summary>
    private bool MoveLobbing()
    {
        var t = time / MoveTime;
        // Height peaks at MaxHeight when t is 0.5: with MaxHeight 2 and t 0.25, y is 4 × 2 ×
        // 0.1875 = 1.5.
        var y = 4 * MaxHeight * (t - t * t);
        if (Model)
            Model.localPosition = localPosition + Vector3.up * y;
        Position = Vector2.Lerp(From, To, t);
        // Landed means the model is below 0.5 and either nothing has been hit yet or the arc is
        // past its midpoint. So on the first launch, at t 0, y is 0 and the launch spot is checked
        // for enemies; after a hit, the low start of the next arc is not treated as a landing.
        bool finished = (y < 0.5f) && (unitsHit.Count == 0 || t > 0.5f);
        time += Time.deltaTime;
        if (time > MoveTime)
        {
            // OnBounce effects go off at the current position whenever the flight time runs out.
            if (Rule.OnBounce != null)
            {
                GameEffects.Instance.ApplyEffects(Source, new PositionEffectTarget(Position), Rule.OnBounce);
            }
            // A landing on this last frame is left to PausableUpdate, which spends the one bounce.
            if (finished)
                return true;
            MaybeBounce();
            return false;
        }

        return finished;
    }

    /// <summary>
    /// Units already in unitsHit are skipped, so a unit that stays in the area across landings
    /// takes the rule's effects only once.
    /// </summary>
    private void HitEnemies(List<Unit> enemies)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (unitsHit.Contains(enemies[i]))
                continue;
            GameEffects.Instance.ApplyEffects(Source, enemies[i].Target, Rule.Effects);
            unitsHit.Add(enemies[i]);
        }
    }

    /// <summary>
    /// The projectile is handed to the stage for destruction before Destroyed listeners are told.
    /// </summary>
    private void OnEndAchieved()
    {
        Stage.Instance.DestroyProjectile(this);
        if (Destroyed != null)
            Destroyed();
    }
}
