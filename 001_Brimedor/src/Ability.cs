/*
 * Abilities run a unit's timed actions. Cast stores the args and either calls DoAction at once for
 * Auto priority or starts the Do coroutine. Do locks the unit, waits the charge-up, runs
 * MultiAction actions, applies finish effects, waits the finish time, then unlocks the unit and
 * starts the cooldown. Every timing comes from Rule, scaled by AttackTimeFactor. PausableUpdate
 * counts the cooldown down and sets IsReady again. Subclasses override IsValid and DoAction, and
 * the Do* hooks forward to the optional Visual.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public abstract class Ability : PausableCoroutineBehaviour
{
	#region Constants
	/// <summary>
	/// Clamp range shared by the attack-time factor and the move-speed factor.
	/// </summary>
	private const float MinFactor = 0.2f;
	private const float MaxFactor = 5f;
	private const float MinMoveSpeed = 0.1f;
	private const float MaxMoveSpeed = 10f;
	/// <summary>
	/// Durations at or below this are treated as zero, so their waits are skipped.
	/// </summary>
	private const float Epsilon = 0.001f;
	#endregion
	#region Events
	/// <summary>
	/// Static, so one handler hears every ability; raised by the base DoAction, so overrides that
	/// skip base.DoAction never raise it.
	/// </summary>
	public static event Action<Ability> OnCast;
	#endregion
	#region Fields
	private Visual visual;
	private IEffectTarget lastTarget;
	/// <summary>
	/// Starts true; OnFinishedAction sets it true again for conditions marked Once.
	/// </summary>
	public bool Disabled = true;
	#endregion
	#region Properties
	public Unit Unit { get; set; }
	public AbilityArgs Args { get; private set; }
	public float CurrentCooldown { get; private set; }
	public bool IsReady { get; private set; }
	public bool FinishedCast { get; private set; }
	public bool FinishedAction { get; private set; }
	public bool Used { get; private set; }

	public AbilityRule Rule { get; set; }

	private float CastTime
	{
		// Total cast length; FinishTime subtracts ChargeUp and Duration from it for non-continuous
		// abilities.
		get { return Rule.CastTime * AttackTimeFactor; }
	}
	public Visual Visual
	{
		get { return visual; }
		set { this.visual = value; }
	}
	public TargetingFlag VisualFlags
	{
		get
		{
			// With no targeting rule, visuals fall back to MoveToPosition.
			return this.TargetingRule != null ? this.TargetingRule.VisualFlags : TargetingFlag.MoveToPosition;
		}
	}

	public TargetingRule TargetingRule
	{
		get { return this.Rule.Targeting != null ? this.Rule.Targeting : null; }
	}

	public float ChargeUp
	{
		get { return Rule.ChargeUp * AttackTimeFactor; }
	}

	public bool Continuous
	{
		get { return Rule.Continuous; }
	}

	private float Cooldown
	{
		// Re-rolled on every read, for example Cooldown 2, RandomCooldown 1 and factor 0.5 give a
		// value from 1 to 1.5, so Do reads it once into a local.
		get { return (Rule.Cooldown + UnityEngine.Random.Range(0.0f, Rule.RandomCooldown)) * AttackTimeFactor; }
	}

	private float InitCooldown
	{
		// Also re-rolled on each read, like Cooldown.
		get { return (Rule.InitCooldown + UnityEngine.Random.Range(0.0f, Rule.RandomInitCooldown)) * AttackTimeFactor; }
	}

	public float Duration
	{
		get { return Rule.Duration * AttackTimeFactor; }
	}

	private int MultiAction
	{
		// At least 1, so Do runs one action even when the rule gives 0 or less.
		get { return Mathf.Max(Rule.MultiAction,1); }
	}

	private float AttackSpeedBonus
	{
		get { return Rule.AttackSpeedBonus; }
	}

	private float MoveSpeedBonus
	{
		get { return Rule.MoveSpeedBonus; }
	}

	public virtual AbilityPriority Priority { get { return AbilityPriority.Standard; } }

	public float Chance
	{
		get { return Rule.Chance; }
	}

	public IEffectTarget LastTargets
	{
		get { return this.lastTarget; }
	}

	private float AttackTimeFactor
	{
		get
		{
			// Bonuses add to the base of 1, and the inverse shortens times: 0.25 from the rule
			// plus 0.25 from the unit gives 1.5, and 1/1.5 ≈ 0.67. A total of 0 gives infinity,
			// which clamps to 5; a negative total clamps to 0.2.
			float factor = 1f + AttackSpeedBonus;
			if (Unit != null)
				factor += Unit.AttackSpeedBonus;
			return Mathf.Clamp(1f / factor, MinFactor, MaxFactor);
		}
	}

	public float MoveSpeedFactor
	{
		get
		{
			float factor = 1f + MoveSpeedBonus;

			// Without a unit only the ability's bonus counts; a unit that cannot move gives 0
			// rather than the 0.2 minimum.
			if (Unit == null) return Mathf.Clamp(factor, MinFactor, MaxFactor);
			factor += Unit.MoveSpeedBonus;
			return Unit.CanMove ? Mathf.Clamp(factor, MinFactor, MaxFactor) : 0;
		}
	}

	protected float Speed
	{
		// For example BaseSpeed 3 times factor 1.5 gives 4.5, clamped to 0.1–10, and 0 when there
		// is no unit or it cannot move.
		get { return Unit == null || !Unit.CanMove ? 0 : Mathf.Clamp(Unit.BaseSpeed * MoveSpeedFactor, MinMoveSpeed, MaxMoveSpeed); }
	}
	#endregion

	#region Methods
	public bool IsValid()
	{
		// EmptyArgs has a zero Grid, so the final grid check passes.
		return IsValid(AbilityArgs.EmptyArgs);
	}
	public virtual bool IsValid(AbilityArgs args)
	{
		if (!CheckCondition(Rule.Condition))
			return false;

		// Not in game (summoning)
		if (Unit && !PausableSingleton<Stage>.Instance.Contains(Unit.Grid))	
			return false;

		// Not on the ground (halfway towards a platform)
		if (Unit)
		{
			// A y between whole rows, such as 2.5, leaves a non-zero remainder and makes the
			// ability invalid.
			if (!Mathf.Approximately(Unit.Position.y % 1f, 0f))
				return false;
		}

		// A zero Grid means no grid was given and passes; any other grid must lie on the stage.
		return args.Grid.Equals(Vector2.zero) || PausableSingleton<Stage>.Instance.Contains(args.Grid);
	}

	/// <summary>
	/// A null condition passes and an unknown type fails; the health check is inclusive, so exactly
	/// at the value passes.
	/// </summary>
	protected bool CheckCondition(AbilityConditionRule condition)
	{
		if (condition == null)
			return true;

		switch (condition.Type)
		{
			case AbilityConditionType.True:
				return true;

			case AbilityConditionType.False:
				return false;

			case AbilityConditionType.HealthPercentBelow:
				return Unit.HealthPercent <= condition.Value;

			case AbilityConditionType.Buffed:
				return Unit.Buffs.HasBuff(condition.BuffName);
	
			case AbilityConditionType.NotBuffed:
				return !Unit.Buffs.HasBuff(condition.BuffName);

			default:
				return false;
		}
	}

	public void Cast() { Cast(new AbilityArgs()); }
	/// <summary>
	/// Ignored while not ready. Auto priority calls DoAction directly, so there is no lock,
	/// charge-up, state change or cooldown.
	/// </summary>
	public void Cast(AbilityArgs args)
	{
		if (!IsReady)
			return;

		Args = args;

		if (this.Priority == AbilityPriority.Auto)
			DoAction();
		else
			StartPausableCoroutine(Do());
	}

	/// <summary>
	/// Do's continuous branch waits for FinishedAction, so continuous subclasses must call this to
	/// end each action.
	/// </summary>
	protected void OnFinishedAction()
	{
		FinishedAction = true;
		if (this.Rule.Condition != null && this.Rule.Condition.Once)
			Disabled = true;
	}
	/// <summary>
	/// Does nothing once the cast has finished. Otherwise it marks everything done and ready
	/// without any cooldown and unlocks the unit, then stops all coroutines, which ends a running
	/// Do.
	/// </summary>
	public void Interrupt()
	{
		if (FinishedCast)
			return;

		IsReady = true;
		FinishedAction = true;
		FinishedCast = true;
		Used = true;

		if (Unit)
			Unit.UnLock();

		DoInterrupt();
		StopAllCoroutines();
	}
	/// <summary>
	/// InitAbilityRule registers for rule changes; SetCooldown keeps the larger value, so an
	/// initial cooldown never shortens a longer one already running.
	/// </summary>
	public void Clear()
	{
		InitAbilityRule();
		Used = false;
		FinishedAction = true;
		FinishedCast = true;

		if (InitCooldown > Epsilon)
		{
			IsReady = false;
			SetCooldown(InitCooldown);
		}
		else
			IsReady = true;
	}
	/// <summary>
	/// A negative value means no reuse (float.MaxValue). Otherwise reduction scales it: 4 s with
	/// 0.25 gives 3 s. Needs Unit for non-negative input.
	/// </summary>
	public void SetCooldown(float cooldown)
	{
		if (cooldown < 0)
			cooldown = float.MaxValue;
		else
			cooldown *= 1f - this.Unit.CooldownReduction;

		CurrentCooldown = Mathf.Max(cooldown, CurrentCooldown);
	}

	protected virtual void DoCast()
	{
		if (Visual) Visual.DoCast(this);
		// OnCast effects go from the unit's source to the unit's own target.
		if (Rule.OnCast != null && Rule.OnCast.Any())
			PausableSingleton<GameEffects>.Instance.ApplyEffects(Unit.Source, Unit.Target, Rule.OnCast);
	}
	protected virtual void DoAction()
	{
		if (Visual) Visual.DoAction(this);
		if (OnCast != null)
			OnCast(this);
	}
	protected virtual void DoFinish()
	{
		if (Visual) Visual.DoFinish(this);
	}
	protected virtual void DoCooldown()
	{
		if (Visual) Visual.DoCooldown(this);
	}
	protected virtual void DoInterrupt()
	{
		if (Visual) Visual.DoInterrupt(this);
	}
	#endregion

	#region Unity methods
	/// <summary>
	/// A fresh ability is ready at once with no cooldown.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		IsReady = true;
		FinishedAction = true;
		FinishedCast = true;
		CurrentCooldown = 0;
	}
	private void InitAbilityRule()
	{
		bool isUnitGeneric = Rules.Settings.Battle.GenericAbilityTags.Contains(Rule.Name);
		// If the unit is unique (Is considered as one of a kind, i.e. a Boss, looks unique with its own classification tag and changes during battle)
		// Then register the rules changed handler.
		if (!isUnitGeneric)
			Rules.AddRulesChangedListener(OnRulesChanged, true);
	}

	/// <summary>
	/// Deregisters even when InitAbilityRule skipped registration.
	/// </summary>
	[UsedImplicitly]
	public void OnDestroy()
	{
		Rules.DeregisterRulesChangedListener(OnRulesChanged);
	}

	/// <summary>
	/// Reloads the rule by unit rule name, ability name and unit level.
	/// </summary>
	private void OnRulesChanged()
	{
		if (this.Rule == null) // Unit was not loaded
			return;
		
		this.Rule = Brimedor.UnitService.GetAbility(this.Unit.Rule.Name, this.Rule.Name, this.Unit.Level);
	}

	private IEnumerator Do()
	{
		// Set before any yield, so PausableUpdate, which needs FinishedCast, stops counting the
		// cooldown during the cast.
		IsReady = false;
		FinishedCast = false;
		FinishedAction = false;

		if (Unit) Unit.Lock();				
		DoCast();

		if (ChargeUp > Epsilon)
			yield return WaitForSeconds(ChargeUp);

		for (int i = 0; i < MultiAction; i++)
		{
			// Reset for each action because OnFinishedAction set it for the previous one.
			FinishedAction = false;
			DoAction();

			if (!Continuous)
			{
				// With several actions, Duration is split into MultiAction - 1 gaps. For example,
				// 3 actions over 2 s wait 1 s between them.
				float actionDuration = MultiAction == 1 ? Duration : (Duration / (MultiAction - 1));
				// A single action waits the whole Duration; with several actions the last one does
				// not wait.
				if ((MultiAction == 1 || i < MultiAction - 1) && actionDuration > Epsilon)
					yield return WaitForSeconds(actionDuration);

				OnFinishedAction();
			}
			else
			{
				// Polls every frame until a subclass or Interrupt sets FinishedAction.
				while (!FinishedAction)
					yield return null;
			}
		}
		if (Rule.OnFinished != null && Rule.OnFinished.Any())
			ApplyAbilityEffects(Unit.Target, Rule.OnFinished);
		
		DoFinish();
		// FinishTime can be negative when ChargeUp plus Duration exceeds CastTime; such values
		// skip the wait.
		if (FinishTime > Epsilon)
			yield return WaitForSeconds(FinishTime);

		// Marked finished before the cooldown starts so that PausableUpdate can count it down.
		Used = true;
		FinishedCast = true;

		if (Unit)
		{
			Unit.UnLock();
			Unit.LastCastTime = PausableSingleton<Stage>.Instance.Time;
		}
			
		// Read once so the random part is rolled once; zero makes the ability ready at once, and a
		// negative value reaches SetCooldown as no reuse.
		float cd = Cooldown;
		if (Mathf.Abs(cd) > 0f)
			SetCooldown(cd);
		else
			IsReady = true;

		// A non-zero global cooldown is handed to the unit's AI.
		float globalCd = Rule.GlobalCooldown;
		if (Mathf.Abs(globalCd) > 0f)
			this.Unit.AI.GlobalCooldown = globalCd;

		DoCooldown();
	}

	/// <summary>
	/// For non-continuous abilities this is the rest of the cast: CastTime 3, ChargeUp 0.5 and
	/// Duration 2 leave 0.5 s.
	/// </summary>
	public float FinishTime
	{
		get
		{
			return Continuous
				? Rule.FinishTime * AttackTimeFactor
				: CastTime - (ChargeUp + Duration);
		}
	}

	public void PausableUpdate()
	{
		// Cooldown runs only during a fight, after the cast has finished, and while the unit is on
		// the stage.
		if (!PausableSingleton<Stage>.Instance.Fight || !FinishedCast || !PausableSingleton<Stage>.Instance.Contains(this.Unit.Grid))
			return;

		CurrentCooldown -= this.deltaTime;
		if (CurrentCooldown > 0)
			return;

		// Clamped so that an overshoot does not leave a negative cooldown.
		CurrentCooldown = 0;
		IsReady = true;
	}

	public virtual void OnDie(DeathArgs args)
	{
		Interrupt();
		PoolService.Destroy(this);
	}
	#endregion

	/// <summary>
	/// Searches again on every call and caches the result for LastTargets; HasTarget and the two
	/// FindTargetUnit helpers each trigger a new search.
	/// </summary>
	protected IEffectTarget FindTarget()
	{
		lastTarget = Targeting.FindTarget(Unit.Source, Unit.Target, Rule.Targeting, null);
		return lastTarget;
	}

	protected bool HasTarget()
	{
		return FindTarget().HasTarget;
	}

	protected Unit FindTargetUnit()
	{
		return FindTarget().Unit;
	}

	protected System.Collections.Generic.IList<Unit> FindTargetUnits()
	{
		return FindTarget().Units;
	}

    public void ApplyAbilityEffects(IEffectTarget target)
    {
       ApplyAbilityEffects(target, Rule.Effects);
    }

    private void ApplyAbilityEffects(IEffectTarget target, System.Collections.Generic.IList<ApplyEffectRule> applyEffectRule)
    {
        // Without a unit, effects come from SpellEffectSource.Default.
        IEffectSource source = Unit != null ? (IEffectSource)Unit.Source : SpellEffectSource.Default;
        PausableSingleton<GameEffects>.Instance.ApplyEffects(source, target, applyEffectRule);        
    }
}
