/*
 * Drives a homing projectile through timed modes: it flies straight for its first second, then
 * steers toward its target, and when the target is gone asks Targeting for a new one. Finding
 * none, it circles for two seconds and tries once more; failing that, it turns toward random
 * points in the field and bursts after one second. Each update moves it first, then recentres an
 * area matcher on the new position and hits every enemy inside, ending the projectile on the first
 * frame anything is found. Successive projectiles alternate their circling direction through a
 * static toggle.
 */
using System;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using System.Linq;

// Behavior: Seeking - search for targets, move towards them
public class SeekingProjectile : Projectile
{
	private enum Mode
	{
		Ahead,
		Seeking,
		Retargeting,
		Suicide
	}

	private Mode mode;
    private int seekingRotationDirection = 1;
    /// <summary>
    /// Shared by all instances and flipped on every Initialize, so the first projectile circles
    /// with -1, the next with +1, and so on.
    /// </summary>
    private static int nextSeekingProjectileRotationDirection = -1;

    public Transform Model;
    public Vector2 From;
    public GameObject ImpactPrefab;
    public Action Destroyed;

    private Unit Attacker { get; set; }

    private Vector2 initPosition;
    private Vector3 initModelPosition;
    private ProjectileRule Rule { get; set; }

    /// <summary>
    /// Seconds spent in the current mode; SetMode zeroes it, and each mode's time limit reads it.
    /// </summary>
    private float stateTime;

    private IEffectTarget EffectTarget { get; set; }

    /// <summary>
    /// Counter across all instances; each Awake takes the next value, so every projectile gets its
    /// own sortOrder as a depth tiebreaker in GetZ.
    /// </summary>
    private static int gSortOrder;
    private int sortOrder;

    public override void Awake()
    {
        base.Awake();
        this.sortOrder = gSortOrder;
        ++gSortOrder;

        if (this.Model != null)
        {
            this.initModelPosition = this.Model.localPosition;
        }
    }

    private IUnitMatcher unitMatcher;

    private Vector2 velocity;

    /// <summary>
    /// Copies side, rule and the attacker's damage stats, starts the projectile moving along +x at
    /// the rule's speed, and snaps x to the attacker's projectile point while keeping the current
    /// y. The area matcher is built here from the targeting width, height and selection against the
    /// enemy side, and is moved on each update.
    /// </summary>
    public override void Initialize(IEffectSource caster, IEffectTarget effectTarget, ApplySpawnRule spawn, int rowShift)
    {
        this.seekingRotationDirection = SeekingProjectile.nextSeekingProjectileRotationDirection;
        SeekingProjectile.nextSeekingProjectileRotationDirection = -SeekingProjectile.nextSeekingProjectileRotationDirection;

        this.EffectTarget = effectTarget;
        this.Side = caster.Side;
        this.EnemySide = caster.EnemySide;
        this.Rule = spawn.Projectile;

        if (caster.Unit != null)
        {
            this.Attacker = caster.Unit;
            this.DamageBonus = caster.Unit.DamageBonus;
            this.CriticalChance = caster.Unit.CriticalChance;
        }

        this.mode = Mode.Ahead;

        this.initPosition = Vector2.zero;

        this.velocity = new Vector2(this.Rule.Speed, 0);

        if (this.Model)
        {
            this.Model.localPosition = this.initModelPosition;
        }

        if (this.Attacker && this.Attacker.ProjectilePoint)
        {
            this.initPosition = this.Transform.position;
            this.Position = new Vector2(this.Attacker.ProjectilePoint.position.x, this.initPosition.y);
        }
        this.From = this.Transform.position;
        this.source = new ProjectileEffectSource(this, this.Side, this.DamageBonus,this.CriticalChance, Facing.Left);
        unitMatcher = Matchers.CreateAreaMatcher(
            Source,
            Position,
            Rule.Targeting.Width,
            Rule.Targeting.Height,
            EnemySide,
            Rule.Targeting.Selection);
    }

    protected override float GetZ(float gridX, float gridY)
    {
        return ZSorter.GetZ(gridY, (int)UnitLayer.Projectile, this.sortOrder);
    }

    /// <summary>
    /// Moving before recentring the matcher means hits are tested at this frame's new position.
    /// </summary>
    protected override void PausableUpdate()
    {
        this.MoveSeeking();
        unitMatcher.MoveTo(Position);

        var enemies = Stage.Instance.Registry.FindUnits(unitMatcher).ToList();
        if (enemies.Count == 0)
            return;

        this.HitEnemies(enemies);
        this.OnEndAchieved();
    }

    private void MoveSeeking()
    {
        this.stateTime += Time.deltaTime;
        this.Position += this.velocity * Time.deltaTime;
        this.transform.rotation = Quaternion.FromToRotation(Vector2.right, this.velocity);

        switch (this.mode)
        {
            case Mode.Ahead:
                if (this.stateTime > 1)
                    SetMode(Mode.Seeking);
                break;
            case Mode.Seeking:
                if (this.EffectTarget.HasTarget)
                {
                    var vel = (EffectTarget.Position - Position).normalized * this.Rule.Speed;
                    // Turns by at most Time.deltaTime radians per frame, about one radian per
                    // second, toward the target; with both vectors at the rule's speed, the length
                    // stays the same.
                    this.velocity = Vector3.RotateTowards(this.velocity, vel, Time.deltaTime,this.Rule.Speed);
                }
                else
                {
                    this.EffectTarget = Targeting.FindTarget(this.source, this.Rule.Retargeting, null);
                    if (!EffectTarget.HasTarget)
                    {
                        // Flipping before circling makes each new search loop of this projectile
                        // turn the opposite way from the last.
                        this.seekingRotationDirection = -this.seekingRotationDirection;
                        this.SetMode(Mode.Retargeting);
                    }
                }
                break;
            case Mode.Retargeting:
                this.velocity = Vector2Helper.Rotate(this.velocity, Time.deltaTime * 180 * this.seekingRotationDirection);
                if (this.stateTime > 2f)
                {
                    this.EffectTarget = Targeting.FindTarget(this.source, this.Rule.Retargeting, null);
                    this.SetMode(this.EffectTarget.HasTarget ? Mode.Seeking : Mode.Suicide);
                }
                break;
            case Mode.Suicide:
                // A fresh random point is chosen every frame in this mode, with a turn rate of pi
                // radians per second, so the path wanders until the one-second timer forces the
                // burst.
                this.EffectTarget = new PositionEffectTarget(RectHelper.RandomValue(Stage.Instance.TotalField));
                var velocity =  (EffectTarget.Position - Position).normalized * this.Rule.Speed;
                this.velocity = Vector3.RotateTowards(this.velocity, velocity, Time.deltaTime * Mathf.PI, this.Rule.Speed);
                if (this.stateTime > 1)
                {
                    this.Impact();
                    this.OnEndAchieved();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetMode(Mode newMode)
    {
        this.mode = newMode;
        this.stateTime = 0;
    }

    /// <summary>
    /// Applies the rule's effects to each enemy and plays one impact per enemy hit.
    /// </summary>
    private void HitEnemies(System.Collections.Generic.List<Unit> enemies)
    {
        for (var i = 0; i < enemies.Count; i++)
        {
            GameEffects.Instance.ApplyEffects(this.Source, enemies[i].Target, this.Rule.Effects);
            this.Impact();
        }
    }


    /// <summary>
    /// Asks the stage to remove the projectile, then notifies any Destroyed listener.
    /// </summary>
    private void OnEndAchieved()
    {
        Stage.Instance.DestroyProjectile(this);
        if (Destroyed != null)
            this.Destroyed();
    }

    /// <summary>
    /// Spawns a pooled impact effect at the transform position offset by the model's original local
    /// position; a missing prefab is logged instead.
    /// </summary>
    private void Impact()
    {
        var prefab = this.ImpactPrefab;
        if (prefab != null)
        {
            var effect = PoolService.Get<AutoPoolParticleSystem>(prefab, AssetHelper.GetGroup("Impact"));
            effect.Prefab = prefab;
            effect.transform.position = this.Transform.position + this.initModelPosition;
        }
        else
            Log.Error("Game", ErrorCode.NullReference, this + " has null ImpactPrefab.", this.Name, GameObject);
    }

    public void OnDestroy()
    {
    }
}
