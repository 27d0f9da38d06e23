/*
 * Moves a projectile from a caster, applies effects to enemies it overlaps and ends it by range or
 * by used-up charges. Initialize reads the spawn rule and caster, resets per-flight state and
 * builds an area matcher. After that, PausableUpdate runs each frame: it moves the projectile in a
 * straight line (possibly angled and sliding across rows) or along a fixed line toward its target.
 * It then moves the matcher, asks the stage registry for enemies and lets HitEnemies spend charges
 * on new ones. When the flight ends it is destroyed, or, if the rule says Return, it flies back to
 * its start x first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class DefaultProjectile : Projectile {
	/// <summary>
	/// Horizontal distance before the range limit over which a Falling projectile's model drops; it
	/// also sets that drop's MoveTime as FallingDist / Rule.Speed, e.g. speed 4 gives 0.5 s.
	/// </summary>
	private const float FallingDist = 2f;

	public Transform Model;

	public Vector2 From;

	public float MaxHeight;
	public float MoveTime;
	public Facing MoveFacing;
	public float Angle = 0f;
	public float Offset = 0f;

	public GameObject ImpactPrefab;

	[SerializeField]
	private EntityShadow shadow;

	/// <summary>
	/// X position on start.
	/// </summary>
	private float attackerX = 0f;

	private Vector3 localPosition;
	private float time = 0;

	private int chargesLeft = 0;

	public Vector2 To { get; private set; }
	private float initY;
	private bool endAchieved;
	private bool falling;

	public Action Destroyed;
	public Chain Chain;

	public Unit Attacker { get; private set; }
	private Vector2 initPosition;
	private Vector3 initModelPosition;

	private ProjectileRule Rule { get; set; }
	/// <summary>
	/// Each instance takes the next counter value in Awake, so projectiles on the same row get
	/// distinct Z values through GetZ.
	/// </summary>
	private static int gSortOrder;
	private int sortOrder;

	private IUnitMatcher unitMatcher;

	public EntityShadow Shadow {
		get { return shadow; }
		set { shadow = value; }
	}

	private ProjectileDesc Desc {
		get { return base.Desc as ProjectileDesc; }
	}

	/// <summary>
	/// Vertical distance still to cover to reach another row; MoveNormal slides it toward zero, and
	/// while its size exceeds 0.25 no hits or range checks happen.
	/// </summary>
	private float RowShift { get; set; }

	public override void Awake()
	{
		base.Awake();

		sortOrder = gSortOrder++;
		if (Model != null) {
			initModelPosition = Model.localPosition;
		}
	}

	public override void Initialize(IEffectSource caster, IEffectTarget effectTarget,
	                                ApplySpawnRule spawn, int rowShift) {
		Side = caster.Side;
		EnemySide = caster.EnemySide;
		Rule = spawn.Projectile;

		if (caster.Unit != null) {
			Attacker = caster.Unit;

			DamageBonus = caster.Unit.DamageBonus;
			CriticalChance = caster.Unit.CriticalChance;
		} else {
			Attacker = null;
			DamageBonus = caster.DamageBonus;
			CriticalChance = caster.CriticalChance;
		}

		MoveFacing = spawn.Facing;
		To = effectTarget.Position;
		RowShift = rowShift;

		// Resets all per-flight state so an instance initialized again starts clean, including the
		// model's offset restored just below.
		unitsHit.Clear();
		attackerX = 0f;
		localPosition = Vector3.zero;
		time = 0f;
		chargesLeft = Rule.Charges;
		initY = 0f;
		endAchieved = false;
		falling = false;

		initPosition = Vector2.zero;

		if (Model) {
			Model.localPosition = initModelPosition;
		}

		// Only x is taken from the attacker's projectile point; y stays at the current transform
		// height.
		if (Attacker && Attacker.ProjectilePoint) {
			initPosition = Transform.position;
			Position = new Vector2(Attacker.ProjectilePoint.position.x, initPosition.y);
		}

		if (Attacker) {
			attackerX = Attacker.Facing == Facing.Right ? Attacker.Position.x + 0.5f : Attacker.Position.x - 0.5f;
		}

		initY = Position.y;


		From = Transform.position;

		source = new ProjectileEffectSource(this, Side, DamageBonus, CriticalChance, MoveFacing);
		// The matcher is built at the spawn position with the rule's height reduced by 0.5, and
		// PausableUpdate moves it to the current position each frame.
		unitMatcher = Matchers.CreateAreaMatcher(Source, Position, Rule.Targeting.Width, Rule.Targeting.Height - 0.5f,
			EnemySide, Rule.Targeting.Selection);

		switch (Rule.Type) {
		case ProjectileType.Seeking:
			// For example, 6 units to the target at speed 3 gives a MoveTime of 2 s.
			MoveTime = (To - From).magnitude / Rule.Speed;
			if (Model) {
				localPosition = Model.localPosition;
			}
			break;
		case ProjectileType.Falling:
			if (Model) {
				localPosition = Model.localPosition;
				// The model's height above the shadow is how far the model drops once falling
				// starts.
				MaxHeight = Model.localPosition.y - Shadow.LocalPosition.y;
			}
			MoveTime = FallingDist / Rule.Speed;
			break;
		}

		if (Chain) {
			Chain.UpdateStartPoint();
		}
	}

	protected override float GetZ(float gridX, float gridY) {
		return ZSorter.GetZ(gridY, (int)UnitLayer.Projectile, sortOrder);
	}

	protected override void PausableUpdate() {
		// Return phase: it moves opposite to its travel direction and is killed once x passes back
		// over From.x.
		if (endAchieved && Rule.Return) {
			Position += Vector2Helper.Rotate(MoveFacing == Facing.Left ? Vector2.right : -Vector2.right, Angle) * Rule.Speed * deltaTime;
			if ((MoveFacing == Facing.Right && Position.x < From.x) ||
				(MoveFacing == Facing.Left && Position.x > From.x)) {
				Kill();
			}
			return;
		}

		Facing = MoveFacing;

		if (Mathf.Abs(Offset) > Mathf.Epsilon) {
			// Lerp with factor deltaTime * 2 closes about that fraction of the remaining gap to
			// initY - Offset each frame, easing y toward it.
			Position = new Vector2(Position.x, Mathf.Lerp(Position.y, initY - Offset, deltaTime * 2f));
		}

		switch (Rule.Type) {
		case ProjectileType.Seeking:
			MoveSeeking();
			break;
		default:
			MoveNormal();
			break;
		}

		// More than 0.25 of row shift left means the projectile is between rows, so matching, hits
		// and range checks wait.
		if (Mathf.Abs(RowShift) > 0.25f) {
			return;
		}

		unitMatcher.MoveTo(Position);
		var enemies = PausableSingleton<Stage>.Instance.Registry.FindUnits(unitMatcher).ToList();
		bool hit = enemies.Count > 0;
		if (hit) {
			HitEnemies(enemies);
		}

		if (Mathf.Abs(Position.x - attackerX) > Rule.Range)
			OnEndAchieved();

		// Falling starts FallingDist before the range, e.g. range 8 starts the drop after 6 units
		// from From.x.
		if (Rule.Type == ProjectileType.Falling
			&& Mathf.Abs(Position.x - From.x) > Rule.Range - FallingDist) {
			falling = true;
		}
	}

	private void MoveNormal() {
		Position += Vector2Helper.Rotate(MoveFacing == Facing.Left ? -Vector2.right : Vector2.right, Angle) * Rule.Speed * deltaTime;
		if (RowShift > 0) {
			// The vertical slide runs at twice horizontal speed, capped so RowShift lands exactly
			// on zero; e.g. speed 3 and deltaTime 0.02 give 0.12 per frame, while 0.05 remaining
			// moves just 0.05.
			float rollingSpeed = Rule.Speed * deltaTime * 2;
			if (RowShift < rollingSpeed)
				rollingSpeed = RowShift;

			Position += new Vector2(0, rollingSpeed);
			RowShift -= rollingSpeed;
		}

		if (RowShift < 0) {
			float rollingSpeed = Rule.Speed * deltaTime * -2;
			if (RowShift > rollingSpeed)
				rollingSpeed = RowShift;
			
			Position += new Vector2(0, rollingSpeed);
			RowShift -= rollingSpeed;
		}

		if (falling) {
			// The drop follows t squared: at t 0.5 the model is a quarter of MaxHeight down, at t
			// 1 fully down.
			float t = time / MoveTime;
			float height = -MaxHeight * t * t;

			if (Model) {
				Model.localPosition = localPosition + Vector3.up * height;
			}

			time += deltaTime;
		}
	}

	private void MoveSeeking() {
		Position += (To - From).normalized * Rule.Speed * deltaTime;
	}

	private readonly List<Unit> unitsHit = new List<Unit>(); 

	private void HitEnemies(List<Unit> enemies) {
		// Sorting along the travel direction lets the nearest enemies take the remaining charges
		// first; SortUnitFacing flips the comparison when moving left.
		enemies.Sort(SortUnitFacing);
		enemies.RemoveAll(unitsHit.Contains);

		// For example, with 2 charges left and 3 new enemies, the first 2 are hit, charges reach 0
		// and the flight ends.
		if (enemies.Count > chargesLeft)
			enemies.RemoveRange(chargesLeft, enemies.Count - chargesLeft);
		// Charges are spent for each enemy kept; ones already hit on an earlier frame are skipped.
		chargesLeft -= enemies.Count;

		for (int i = 0; i < enemies.Count; i++) {
			if (unitsHit.Contains(enemies[i])) {
				continue;
			}
			
			PausableSingleton<GameEffects>.Instance.ApplyEffects(Source,
				enemies[i].Target,
				Rule.Effects);

			unitsHit.Add(enemies[i]);
		}

		if (chargesLeft > 0)
			return;

		OnEndAchieved();
	}

	private int SortUnitFacing(Unit a, Unit b) {
		int facing = MoveFacing == Facing.Right ? 1 : -1;
		return facing * a.Position.x.CompareTo(b.Position.x);
	}

	/// <summary>
	/// Without Return the projectile is destroyed at once; with Return, PausableUpdate switches to
	/// flying back.
	/// </summary>
	private void OnEndAchieved() {
		endAchieved = true;

		if (!Rule.Return) {
			Kill();
		}
	}

	/// <summary>
	/// The Destroyed callback runs after the stage has removed the projectile.
	/// </summary>
	private void Kill() {
		PausableSingleton<Stage>.Instance.DestroyProjectile(this);
		if (Destroyed != null) {
			Destroyed();
		}
	}

	private void ImpactBoulder() {
		AutoPoolParticleSystem particlesPS = PoolService.Get<AutoPoolParticleSystem>(Constants.Instance.BoulderImpactPrefab);
		particlesPS.Prefab = Constants.Instance.BoulderImpactPrefab;
		particlesPS.transform.position = Transform.position + initModelPosition;
	}

	public void OnDestroy() {
	}
}
