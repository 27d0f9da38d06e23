/*
 * Represents a combat unit on the stage: it owns hit points, a buff set and its level rule, takes
 * hits, heals, dies and ticks its AI and buffs each frame. AddUnitToStage registers it with the
 * overlay and the rules listener and sets starting health, and RemoveUnitFromStage undoes both
 * registrations. Damage runs from Hit through DoHit (vulnerability, shield, hit points, leech) and
 * then either to Kill or to melee reflection and injured triggers. Buff status events switch
 * visuals such as ice blocks, zapped skeletons, hidden renderers and paused scripts. Most stats
 * read Rule, which OnRulesChanged rebuilds from UnitRule and Level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using TrollsModel;
using TrollsModel.Rules;

public class Unit : Entity
{
    /// <summary>
    /// Settings, AI and UnitRule are not serialized and are only set through their properties;
    /// AddUnitToStage and OnRulesChanged dereference Settings and UnitRule, so both must be
    /// assigned before the unit enters the stage.
    /// </summary>
    [NonSerialized]
    private UnitSettings settings;
    [NonSerialized]
    private AI ai;
    [NonSerialized]
    private UnitRule unitRule;

    public bool IsPreSpawned;
    public bool KnockedBack;
    public bool AutomaticDamageFace = true;
    public Death OverrideDeath = Death.None;
    /// <summary>
    /// Nesting counter behind Locked: each Lock adds one, each UnLock removes one, so the unit
    /// stays locked until every Lock is matched.
    /// </summary>
    private int lockCount;


    public float LastHitTime;
    public float LastCastTime;
    public float LastCoverTime;

    /// <summary>
    /// Floor enforced by the HitPoints setter; with a positive value, neither damage nor Kill can
    /// push hit points below it.
    /// </summary>
    [NonSerialized]
    private int minimumHitPoints;
    private bool dead;
    private GameObject item;
    private GameObject detachedItem;
    /// <summary>
    /// How long the last Cover call keeps Covered true, counted from LastCoverTime in Update.
    /// </summary>
    private float coverPeriod;
    /// <summary>
    /// Renderers switched off by Hide, kept so Show re-enables exactly those and leaves renderers
    /// that were already disabled untouched.
    /// </summary>
    private readonly List<Renderer> renders = new List<Renderer>();
    private GameObject iceBlock;
    private GameObject zappedSelection;
    /// <summary>
    /// Stage time recorded in AddUnitToStage; Update adds Lifetime to it to decide when a timed
    /// unit expires.
    /// </summary>
    private float createTime;
    /// <summary>
    /// Fraction of MaxHitPoints granted on stage entry; for example 200 max health at 0.75 gives
    /// 150 after rounding.
    /// </summary>
    public float StartingHealthPercent = 1f;
    [NonSerialized]
    private int hitPoints;
    private BuffSet buffs;
    /// <summary>
    /// Seconds accumulated toward the next 25-point payout; GenerateMojo and GenerateGold subtract
    /// one interval per payout so leftover time carries over.
    /// </summary>
    private float mojoTime;
    private float goldTime;

    public UnitSettings Settings { get { return settings; } set { settings = value; } }
    public AI AI { get { return ai; } set { ai = value; } }
    public UnitRule UnitRule { get { return unitRule; } set { unitRule = value; } }

    public Transform HealthbarPoint { get { return Settings.HealthbarPoint; } }
    public Transform StatusbarPoint { get { return Settings.HealthbarPoint; } }
    public Transform ProjectilePoint { get { return Settings.ProjectilePoint; } }
    public Transform DamageNumberPoint { get { return Settings.DamageNumberPoint; } }
    public Transform OverheadIconPoint { get { return Settings.OverheadIconPoint; } }
    public Transform GroundPoint { get { return Settings.GroundPoint; } }
    public Transform ChestPoint { get { return Settings.ChestPoint; } }
    public Transform HeadPoint { get { return Settings.HeadPoint; } }
    public Transform BackPoint { get { return Settings.BackPoint; } }
    public bool Protected { get; set; }

    public BuffSet Buffs { get { return buffs; } }
    public float CriticalChance { get { return Rule.CriticalChance; } }

    public UnitLevelRule Rule { get; private set; }

    /// <summary>
    /// A unit stops being targetable while any buff carries the Untargetable status bit.
    /// </summary>
    public bool Targetable { get { return !buffs.HasStatusEffect(StatusEffectMask.Untargetable); } }

    public float SpeedFactor { get { return 1; } set { } }

    public virtual UnitSide Side { get { return UnitSide.None; } }
    public bool Covered { get; private set; }

    public bool Dead { get { return dead; } }

    public bool Stunned { get { return buffs.HasStatusEffect(StatusEffectMask.Stun); } }
    public bool Frozen { get { return buffs.HasStatusEffect(StatusEffectMask.Freeze); } }
    public bool LightningStroke { get { return buffs.HasStatusEffect(StatusEffectMask.LightningStroke); } }
    public bool Hidden { get; set; }

    /// <summary>
    /// Only units whose rule has a tile entry with ReserveGrid set hold on to grid cells.
    /// </summary>
    public virtual bool ReservesGrid { get { return UnitRule.Tile != null && UnitRule.Tile.ReserveGrid == true; } }

    /// <summary>
    /// Depth depends only on the grid row, so units in one row share the back-layer depth whatever
    /// their column.
    /// </summary>
    protected override float GetZ(float gridX, float gridY)
    {
        return ZSorter.GetBackLayerZ(gridY);
    }

    /// <summary>
    /// Vikings face left by default; every other side, including None, faces right.
    /// </summary>
    public override Facing DefaultFacing
    {
        get { return Side == UnitSide.Vikings ? Facing.Left : Facing.Right; }
    }

    /// <summary>
    /// Returns false when the rule has no immunity list, so only buffs named in that list are
    /// refused.
    /// </summary>
    public bool IsImmuneToBuff(string buffName)
    {
        return Rule.BuffImmunities != null && Rule.BuffImmunities.Contains(buffName);
    }

    // Units can be locked to prevent firig or otherwise
    public bool Locked { get { return lockCount > 0; } }

    /// <summary>
    /// Trolls and Vikings are each other's enemies; a unit with side None has no enemy side.
    /// </summary>
    public UnitSide EnemySide
    {
        get
        {
            switch (Side)
            {
                case UnitSide.Trolls: return UnitSide.Vikings;
                case UnitSide.Vikings: return UnitSide.Trolls;
                default: return UnitSide.None;
            }
        }
    }

    /// <summary>
    /// The setter clamps to 0..1 and truncates: 0.5 of 155 max health sets 77 hit points, not 78.
    /// </summary>
    public float HealthPercent
    {
        get { return (float)HitPoints / MaxHitPoints; }
        set { HitPoints = (int)(Mathf.Clamp01(value) * MaxHitPoints); }
    }

    /// <summary>
    /// The setter raises any value to MinimumHitPoints and only refreshes the damage texture when
    /// the stored value actually changes.
    /// </summary>
    public int HitPoints
    {
        get { return hitPoints; }
        private set
        {
            int clampedValue = Mathf.Max(value, MinimumHitPoints);
            if (hitPoints != clampedValue)
            {
                hitPoints = clampedValue;
                UpdateTexture();
            }
        }
    }

    public int MinimumHitPoints { get { return minimumHitPoints; } set { minimumHitPoints = value; } }

    /// <summary>
    /// The buff set is created here because Start subscribes to its status events, and the effect
    /// source and target wrap this unit for triggers and effects.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        buffs = new BuffSet(this);

        source = new UnitEffectSource(this);
        target = new UnitEffectTarget(this);
    }

    protected void Start()
    {
        buffs.BuffStatusesAdded += OnBuffStatusesAdded;
        buffs.BuffStatusesRemoved += OnBuffStatusesRemoved;
    }

    /// <summary>
    /// Call when the unit enters play; it resets visuals, records the creation time, sets starting
    /// health and fires Spawn triggers, in that order.
    /// </summary>
    public void AddUnitToStage()
    {
        if (GameOverlay.HasInstance())
            GameOverlay.Instance.AddUnit(this);

        Rules.AddRulesChangedListener(OnRulesChanged, true);

        if (Settings.MaterialEffect != null)
            Settings.MaterialEffect.ResetValues();

        Settings.ResetSortOrder();

        // Lifetime expiry in Update is measured from this moment.
        createTime = Stage.Instance.Time;

        MinimumHitPoints = MinimumHitPoints;
        // Starting health reads MaxHitPoints from Rule, so Rule has to be in place by this line;
        // without a Rule the maximum reads as 0.
        HitPoints = Mathf.RoundToInt(MaxHitPoints * StartingHealthPercent);

        // Spawn triggers get no categories, so any Spawn trigger that has a category condition is
        // skipped.
        ApplyTriggers(Source, Target, UnitEffectTriggerType.Spawn, null);
    }

    /// <summary>
    /// Undoes the overlay and rules-listener registration made in AddUnitToStage.
    /// </summary>
    public void RemoveUnitFromStage()
    {
        if (GameOverlay.HasInstance())
            GameOverlay.Instance.RemoveUnit(this);

        Rules.DeregisterRulesChangedListener(OnRulesChanged);
    }

    /// <summary>
    /// Rebuilds size, level rule and AI abilities from UnitRule and Level whenever rules change;
    /// abilities are only recreated when the level rule lists some.
    /// </summary>
    void OnRulesChanged()
    {
        Settings.UnitRule = UnitRule;
        Size = new Vector2(UnitRule.Width, UnitRule.Height);
        Rule = UnitService.LevelRule(UnitRule.Name, Level);

        if (Rule != null)
        {
            if (Rule.Abilities != null && Rule.Abilities.Any())
                AI.CreateAbilitiesFromRules(Rule);
        }
        else
        {
            // With no level rule for this name and level, a default rule with 100 health stands
            // in, so later Rule reads do not meet null.
            Rule = new UnitLevelRule { Index = 1, Health = 100 };
        }
    }

    /// <summary>
    /// Applies the effects of every level-rule trigger of the given type, in list order; triggers
    /// without effects are skipped.
    /// </summary>
    void ApplyTriggers(IEffectSource effectSource, IEffectTarget effectTarget, UnitEffectTriggerType trigger, List<string> categories)
    {
        List<TriggerRule> triggers = Rule.Triggers;

        if (triggers == null)
            return;

        for (int i = 0; i < triggers.Count; i++)
        {
            if (triggers[i].Type != trigger)
                continue;

            if (triggers[i].Conditions != null)
            {
                string category = triggers[i].Conditions.Category;

                // A trigger with a category condition fires only when the caller's category list
                // contains that category; a null list blocks it.
                if (!string.IsNullOrEmpty(category))
                {
                    if (categories == null || !categories.Contains(category))
                        continue;
                }
            }

            List<ApplyEffectRule> effects = triggers[i].Effects;
            if (effects == null || effects.Count == 0)
                continue;

            GameEffects.Instance.ApplyEffects(effectSource, effectTarget, effects);
        }
    }

    /// <summary>
    /// None and any unlisted value fall back to the unit's own transform.
    /// </summary>
    public Transform GetAttachmentPoint(AttachmentPoint attachmentPoint)
    {
        switch (attachmentPoint)
        {
            case AttachmentPoint.None: return Transform;
            case AttachmentPoint.DamageNumber: return DamageNumberPoint;
            case AttachmentPoint.Healthbar: return HealthbarPoint;
            case AttachmentPoint.Projectile: return ProjectilePoint;
            case AttachmentPoint.OverheadIcon: return OverheadIconPoint;
            case AttachmentPoint.Ground: return GroundPoint;
            case AttachmentPoint.Chest: return ChestPoint;
            case AttachmentPoint.Head: return HeadPoint;
            case AttachmentPoint.Back: return BackPoint;
            default: return Transform;
        }
    }

    /// <summary>
    /// Calls OnStatusEffectApplied once for each status type whose bits are all present in the
    /// added mask, then pauses scripts for Freeze and hides renderers for Invisible.
    /// </summary>
    void OnBuffStatusesAdded(StatusEffectMask statusEffectMask)
    {
        List<StatusEffectMask> statusEffects = BuffSet.AllStatusEffectTypes;

        for (int i = 0; i < statusEffects.Count; i++)
        {
            StatusEffectMask statusEffect = statusEffects[i];

            // The test needs every bit of the type: with the mask Stun|Freeze, the Stun and Freeze
            // types pass and a type such as Shield does not.
            if ((statusEffectMask & statusEffect) != statusEffect)
                continue;

            OnStatusEffectApplied(statusEffect);
        }

        // Freeze also halts child pausable scripts; PausableUpdate checks Frozen separately to
        // stop the AI.
        if ((statusEffectMask & StatusEffectMask.Freeze) > 0)
            FreezeScripts();

        if ((statusEffectMask & StatusEffectMask.Invisible) > 0)
            RenderUtils.ToggleRenderers(gameObject, false);
    }

    /// <summary>
    /// Mirrors OnBuffStatusesAdded: removal handlers for each fully present type, then scripts
    /// resume and renderers come back.
    /// </summary>
    void OnBuffStatusesRemoved(StatusEffectMask statusEffectMask)
    {
        List<StatusEffectMask> statusEffects = BuffSet.AllStatusEffectTypes;

        for (int i = 0; i < statusEffects.Count; i++)
        {
            if ((statusEffectMask & statusEffects[i]) != statusEffects[i])
                continue;

            OnStatusEffectRemoved(statusEffects[i]);
        }

        if ((statusEffectMask & StatusEffectMask.Freeze) > 0)
            UnFreezeScripts();

        if ((statusEffectMask & StatusEffectMask.Invisible) > 0)
            RenderUtils.ToggleRenderers(gameObject, true);
    }

    /// <summary>
    /// Without a Rule, leech values read as 0, so LeechHealth does nothing for that attacker.
    /// </summary>
    public float HealthLeechFactor { get { return Rule != null ? Rule.HealthLeechFactor : 0; } }
    public int HealthLeech { get { return Rule != null ? Rule.HealthLeech : 0; } }
    public int RegenerationHealthPerSecond { get { return Rule.RegenerationHealthPerSecond; } }
    public float RegenerationDelay { get { return Rule.RegenerationDelay; } }
    public int MaxHitPoints { get { return Rule != null ? Rule.Health : 0; } }
    public float BaseSpeed { get { return Rule != null ? Rule.Speed : 0; } }
    /// <summary>
    /// The rule's base bonus plus the summed buff bonus of the matching type; 0 without a Rule.
    /// </summary>
    public float AttackSpeedBonus { get { return Rule != null ? Rule.AttackSpeedBonus + Buffs.GetBonus(BuffEffectType.AttackSpeed) : 0; } }
    /// <summary>
    /// Buff cooldown reduction is clamped to 0..1, so it can at most remove the whole cooldown.
    /// </summary>
    public float CooldownReduction { get { return Mathf.Clamp01(Buffs.GetBonus(BuffEffectType.CooldownReduction)); } }
    public float MoveSpeedBonus { get { return Rule != null ? Rule.MoveSpeedBonus + Buffs.GetBonus(BuffEffectType.MoveSpeed) : 0; } }
    public bool CanAttack { get { return buffs.CanAttack; } }
    public bool CanMove { get { return buffs.CanMove; } }
    public float DamageBonus { get { return Rule != null ? Rule.DamageBonus + Buffs.GetBonus(BuffEffectType.Damage) : 0; } }

    public string UnitPrefab { get { return UnitRule.Prefab; } }

    /// <summary>
    /// Applies one hit: records the hit time, runs the on-hit rule, adjusts damage for
    /// vulnerability and shield, then subtracts hit points, leeches, stuns and shows the number.
    /// </summary>
    protected virtual void DoHit(HitArgs hitArgs)
    {
        LastHitTime = Stage.Instance.Time;

        Settings.OnHit(hitArgs);

        if (hitArgs.OnHit != null)
            ApplyOnAttackRule(hitArgs.OnHit, hitArgs.Source);

        int damage = hitArgs.Damage;

        // The flat bonus is added before the multiplier: 10 damage with bonus 2 and multiplier 1.5
        // becomes 18.
        if (buffs.HasStatusEffect(StatusEffectMask.Vulnerable))
        {
            int damageBonus;
            float damageMultiplier;

            buffs.GetVulnerableModifiers(out damageBonus, out damageMultiplier);

            damage += damageBonus;
            damage = Mathf.RoundToInt(damage * damageMultiplier);
        }

        // The shield absorbs what it can; its absorbed part is shown as a shield number and only
        // the leftover goes on.
        if (buffs.HasStatusEffect(StatusEffectMask.Shield))
        {
            int leftover = buffs.HitShield(damage);
            int actualDamage = damage - leftover;

            GameOverlay.Instance.CreateShieldDamageNumber(this, actualDamage);

            damage = leftover;
        }

        // A fully absorbed hit stops here: no on-damage rule, hit point loss, leech, stun or
        // damage number.
        if (damage == 0)
            return;

        if (hitArgs.OnDamage != null)
            ApplyOnAttackRule(hitArgs.OnDamage, hitArgs.Source);

        // Goes through the setter, so hit points stop at MinimumHitPoints.
        HitPoints -= damage;

        // Leech uses the damage left after vulnerability and shield, not the raw hit damage.
        LeechHealth(hitArgs, damage);

        if (hitArgs.StatusEffect == StatusEffectMask.Stun)
            OnStun(hitArgs.StatusEffectTickCount);

        GameOverlay.Instance.CreateDamageNumber(hitArgs.Source, this, damage);
        UpdateTexture();
    }

    void ApplyOnAttackRule(OnAttackRule onAttackRule, IEffectSource attackSource)
    {
        buffs.ExpireBuffs(onAttackRule.RemovesBuffs);

        if (onAttackRule.Effects != null)
            GameEffects.Instance.ApplyEffects(attackSource, Target, onAttackRule.Effects);
    }

    /// <summary>
    /// Heals the attacker by a share of the damage plus a flat amount; hits without an attacker
    /// unit leech nothing.
    /// </summary>
    private static void LeechHealth(HitArgs hitArgs, int actualDamage)
    {
        Unit attacker = hitArgs.Attacker;
        if (!attacker)
            return;

        if (attacker.HealthLeech <= 0 && attacker.HealthLeechFactor <= 0.0f)
            return;

        // Example: 15 damage with factor 0.1 and flat leech 3 gives ceil(1.5) + 3 = 5 healing.
        int healthLeech = Mathf.CeilToInt(actualDamage * attacker.HealthLeechFactor) + attacker.HealthLeech;
        if (healthLeech <= 0)
            return;

        attacker.Heal(healthLeech);
    }

    private void DropDamagedPart(GameObject part)
    {
        if (part)
        {
            part.SendMessage("OnDropPart", this);
        }
    }

    private IEnumerator BurnOutItem()
    {
        var position = item.transform.position;

        var burnPrefab = Constants.Instance.BurnOutItemEffectPrefab;
        var burn = PoolService.Get<AutoPoolParticleSystem>(burnPrefab, AssetHelper.GetGroup("Items"), position, Quaternion.identity, Vector3.one);
        burn.Prefab = burnPrefab;

        TransformHelper.SetZ(burn.transform, ZSorter.GetFrontLayerZ(Grid.y));

        var prevItem = item;
        prevItem.SendMessage("OnBurnOut");
        item = null;

        yield return WaitForSeconds(1.0f);
        PoolService.Destroy(prevItem);
    }

    /// <summary>
    /// Notifies the held item and this unit, the latter with no receiver required, then clears the
    /// reference in any case.
    /// </summary>
    public void DropItem()
    {
        if (item)
        {
            item.SendMessage("OnDropItem", this);
            SendMessage("OnUnitDroppedItem", SendMessageOptions.DontRequireReceiver);
        }

        item = null;
    }

    /// <summary>
    /// Keeps the item in detachedItem instead of dropping it; OnDie later unparents and drops it.
    /// </summary>
    public void DetachItem()
    {
        detachedItem = item;
        item = null;
    }

    /// <summary>
    /// Marks the unit dead, zeroes hit points, drops its item, expires buffs and fires Death
    /// triggers before notifying OnDie, settings, AI and stage.
    /// </summary>
    public void Kill(Death death, UnitRule attacker = null, AbilityDesc attack = null, bool suicide = false)
    {
        // Set first so status-applied handlers triggered during death ignore this unit.
        dead = true;
        HitPoints = 0;

        DropItem();
        buffs.ExpireAllBuffs();

        ApplyTriggers(Source, Target, UnitEffectTriggerType.Death, null);

        var args = new DeathArgs { Death = death, Grid = Grid, Unit = this, Suicide = suicide };
        OnDie(args);
        Settings.Die(args);
        AI.OnDie(args);
        // The unit is removed from the stage lists with remove set to false.
        Stage.Instance.RemoveUnit(this, remove: false);


        // Only units whose rule has an enemy section pay a mojo reward on death.
        if (Rule.Enemy != null)
            Stage.Instance.AddMojo(Rule.Enemy.MojoReward, this);
    }

    /// <summary>
    /// Units without a UnitRule count as Normal class.
    /// </summary>
    public UnitClass Class { get { return UnitRule != null ? UnitRule.Class : UnitClass.Normal; } }

    /// <summary>
    /// Entry point for incoming attacks; damage-immune or knocked-back units ignore the hit
    /// entirely.
    /// </summary>
    public void Hit(HitArgs args)
    {
        if (buffs.IsDamageImmune)
            return;

        if(KnockedBack)
            return;

        var ability = args.Ability;

        // One-shot attacks kill Normal units outright, skipping vulnerability, shield, leech and
        // ability effects; other classes take the normal damage path.
        if (args.OneShot && Class == UnitClass.Normal)
        {
            Settings.OnHit(args);
            Kill(args.Death, args.Attacker != null ? args.Attacker.UnitRule : null);
        }
        else
        {
            DoHit(args);

            if (ability != null)
            {
                var r = ability.Rule;

                if (r.Effects != null)
                    ability.ApplyAbilityEffects(Target);
            }

            // Death is checked after ability effects, so those effects can also lower hit points
            // before the check.
            if (HitPoints <= 0)
            {
                Kill(args.Death, args.Attacker != null ? args.Attacker.UnitRule : null);
            }
            else
            {
                // Surviving units may reflect melee damage and fire Injured triggers filtered by
                // the attack rule's categories.
                if (args.TriggerMeleeReflect)
                    ReflectMeleeDamage(args);

                if (args.TriggerInjured)
                {
                    // Without an attacker unit, Injured effects go to the default no-effect
                    // target.
                    ApplyTriggers(Source, args.Attacker != null ? args.Attacker.Target : NoEffectTarget.Default, UnitEffectTriggerType.Injured, args.AttackRule.Categories);
                } 
            }
        }
    }

    /// <summary>
    /// The reflected hit uses the Reactive attack type, which fails the Melee check here, so a
    /// reflection cannot bounce back again.
    /// </summary>
    void ReflectMeleeDamage(HitArgs args)
    {
        if (Rule.ReflectMeleeDamage > 0 && args.Attacker != null && args.AttackType == AttackType.Melee)
            args.Attacker.Hit(new HitArgs { Attacker = this, AttackType = AttackType.Reactive, Damage = Rule.ReflectMeleeDamage });
    }

    /// <summary>
    /// Truncates: 0.25 of 150 max health heals 37.
    /// </summary>
    public void HealPercent(float percent)
    {
        Heal((int)(percent * MaxHitPoints));
    }

    /// <summary>
    /// Non-positive amounts are ignored and healing stops at MaxHitPoints; the number shown is the
    /// real gain, e.g. 90/100 healed by 25 shows 10.
    /// </summary>
    public void Heal(int amount)
    {
        if (amount > 0)
        {
            int lastHitPoints = HitPoints;

            HitPoints = Math.Min(MaxHitPoints, HitPoints + amount);

            GameOverlay.Instance.CreateHealNumber(this, HitPoints - lastHitPoints);
        }
    }

    /// <summary>
    /// Picks the last texture, in list order, whose Health threshold is at or above the current
    /// percent; at 0.4 with thresholds 1.0, 0.5, 0.25 it picks 0.5, and with no match it passes
    /// null.
    /// </summary>
    void UpdateTexture()
    {
        float percent = HealthPercent;
        UnitTexture foundTexture = null;

        for (int i = 0; i < UnitRule.Textures.Count; i++) {
            var texture = UnitRule.Textures[i];
            if (percent <= texture.Health) {
                foundTexture = texture;
            }
        }

        Settings.SetUnitTexture(foundTexture);
    }

    /// <summary>
    /// Skips all work until a stage exists and a UnitRule is set; then handles lifetime expiry,
    /// cover timeout and player mojo and gold income.
    /// </summary>
    protected override void Update()
    {
        if (!Stage.HasInstance())
            return;

        if (UnitRule == null)
            return;

        base.Update();

        // A Lifetime of zero means no limit; otherwise the unit kills itself as a suicide once it
        // has lived that long.
        if (Lifetime > Mathf.Epsilon && Stage.Instance.Time > createTime + Lifetime)
            Kill(Death.Regular, UnitRule, null, true);

        // Cover lapses once the period from the last Cover call has passed without a new one.
        if (Stage.Instance.Time > LastCoverTime + coverPeriod)
            Covered = false;

        if (Rule.Player != null && Rule.Player.MojoPerSecond > 0)
            GenerateMojo();

        if (Rule.Player != null && Rule.Player.GoldPerSecond > 0)
            GenerateGold();
    }

    public float Lifetime { get { return Rule != null ? Rule.Lifetime : 0; } }

    /// <summary>
    /// Pays 25 mojo every 25 / MojoPerSecond seconds; at 5 per second that is 25 mojo every 5
    /// seconds.
    /// </summary>
    void GenerateMojo()
    {
        mojoTime += Time.deltaTime;

        float intervalTime = 25f / Rule.Player.MojoPerSecond;
        if (mojoTime < intervalTime)
            return;

        Stage.Instance.Mojo.UpdateValueAndApparent(25 + Stage.Instance.Mojo.Value, false);
        mojoTime -= intervalTime;
    }

    /// <summary>
    /// Same scheme as GenerateMojo, paying 25 gold per interval into the game progress gold value.
    /// </summary>
    void GenerateGold()
    {
        goldTime += Time.deltaTime;

        float intervalTime = 25f / Rule.Player.GoldPerSecond;
        if (goldTime < intervalTime)
            return;

        GameProgress.Instance.Gold.UpdateValueAndApparent(25 + GameProgress.Instance.Gold.Value, false);
        goldTime -= intervalTime;
    }

    /// <summary>
    /// The AI only ticks while present and not frozen; buffs always tick so their durations keep
    /// running.
    /// </summary>
    protected override void PausableUpdate()
    {
        if (AI && SpeedFactor > 0 && !Frozen)
            AI.PausableUpdate();

        Buffs.Update(UnityEngine.Time.deltaTime);
    }

    public void Lock()
    {
        lockCount++;
    }

    /// <summary>
    /// Clamped at zero so an extra UnLock cannot leave the counter negative.
    /// </summary>
    public void UnLock()
    {
        lockCount = Mathf.Clamp(lockCount - 1, 0, Int32.MaxValue);
    }

    /// <summary>
    /// Records only renderers that are enabled now, so repeated Hide calls add nothing twice.
    /// </summary>
    public void Hide()
    {
        var rs = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < rs.Length; i++)
        {
            var r = rs[i];
            if (r.enabled)
            {
                r.enabled = false;
                renders.Add(r);
            }
        }
    }

    /// <summary>
    /// Skips renderers destroyed since Hide, then forgets the list.
    /// </summary>
    public void Show()
    {
        for (int i = 0; i < renders.Count; i++)
        {
            var r = renders[i];
            if (r != null)
            {
                r.enabled = true;
            }
        }

        renders.Clear();
    }

    /// <summary>
    /// Each call restarts the cover window with the new period.
    /// </summary>
    public void Cover(float period)
    {
        Covered = true;
        LastCoverTime = Stage.Instance.Time;
        coverPeriod = period;
    }

    /// <summary>
    /// Components that are Units are skipped, so this unit and any child units keep running; other
    /// pausable children pause.
    /// </summary>
    void FreezeScripts()
    {
        var pausables = GetComponentsInChildren<PausableCoroutineBehaviour>();

        foreach (var pausable in pausables)
        {
            if (pausable is Unit)
                continue;
            pausable.Pause();
        }
    }

    void UnFreezeScripts()
    {
        var pausables = GetComponentsInChildren<PausableCoroutineBehaviour>();

        foreach (var pausable in pausables)
        {
            if (pausable is Unit)
                continue;
            pausable.Resume();
        }
    }

    /// <summary>
    /// Dead units get no status visuals; the switch adds effect-specific visuals and behavior per
    /// single status type.
    /// </summary>
    void OnStatusEffectApplied(StatusEffectMask statusEffect)
    {
        if (Dead)
            return;

        switch (statusEffect)
        {
            // Only Normal-class units get the zapped look: scripts pause, a skeleton appears in
            // front of the unit and the unit's renderers hide.
            case StatusEffectMask.LightningStroke:
                if (Class == UnitClass.Normal)
                {
                    PauseScripts();
                    zappedSelection = (GameObject)PoolService.Instantiate(Constants.Instance.ZappedSkeletonPrefab);

                    if (zappedSelection)
                    {
                        zappedSelection.transform.position = Transform.position;
                        TransformHelper.SetZ(zappedSelection.transform, ZSorter.GetFrontLayerZ(Grid.y));
                    }

                    Hide();
                }
                break;

            // The ice block is parented to the unit so it follows it while frozen.
            case StatusEffectMask.Freeze:
                iceBlock = (GameObject)PoolService.Instantiate(Constants.Instance.IceBlockPrefab);

                if (iceBlock)
                {
                    iceBlock.transform.position = Transform.position;
                    iceBlock.transform.parent = Transform;

                    // Shifts the ice block along z by half the unit thickness so it sorts against
                    // the unit body.
                    TransformHelper.SetZ(iceBlock.transform, iceBlock.transform.position.z - Constants.Instance.UnitThickness * 0.5f);
                }
                break;
            // Stun cancels the current ability and puts the animation into its stunned state.
            case StatusEffectMask.Stun:
                if (AI)
                    AI.InterruptAbility();

                if (Settings && Settings.PausableAnimation)
                    Settings.PausableAnimation.Stunned = true;
                break;
        }
    }

    public float SpawnTime { get; set; }
    public int Level { get; set; }

    Vector2 reservedGrid = Vector2.zero;
    public Vector2 ReservedGrid { get { return reservedGrid; } set { reservedGrid = value; } }

    public Unit AttachedUnit {
        get;
        private set;
    }

    /// <summary>
    /// Undoes the visuals from OnStatusEffectApplied: skeleton removed and renderers shown, ice
    /// block replaced by an end effect, stun animation cleared.
    /// </summary>
    void OnStatusEffectRemoved(StatusEffectMask statusEffect)
    {
        switch (statusEffect)
        {
            case StatusEffectMask.LightningStroke:
                if (Class == UnitClass.Normal)
                {
                    ResumeScripts();
                    PoolService.Destroy(zappedSelection);
                    Show();
                }
                break;
            case StatusEffectMask.Freeze:
                PoolService.Destroy(iceBlock);
                // The end effect is placed at the unit's position on the front layer of its grid
                // row.
                PoolService.Instantiate(Constants.Instance.IcingEndEffect, new Vector3(Position.x, Position.y, ZSorter.GetFrontLayerZ(Grid.y)), Quaternion.identity);
                break;
            case StatusEffectMask.Stun:
                if (Settings && Settings.PausableAnimation)
                    Settings.PausableAnimation.Stunned = false;
                break;
        }
    }

    /// <summary>
    /// Stuns with the maximum float duration, so the stun lasts until OnUnStun expires it.
    /// </summary>
    public void OnStun()
    {
        OnStun(Single.MaxValue);
    }

    public void OnStun(float duration)
    {
        buffs.ApplyBuff("Stun", duration, 0);
    }

    public void OnUnStun()
    {
        buffs.ExpireBuff("Stun");
    }

    public void OnBuff(float duration)
    {
        buffs.ApplyBuff("Haste", duration, 0);
    }

    /// <summary>
    /// Clears freeze and invisibility side effects, drops a detached item, kills the attached unit,
    /// restores visuals and returns the unit to the pool.
    /// </summary>
    protected virtual void OnDie(DeathArgs args)
    {
        if (buffs.HasStatusEffect(StatusEffectMask.Freeze))
            UnFreezeScripts();

        if (buffs.HasStatusEffect(StatusEffectMask.Invisible))
            RenderUtils.ToggleRenderers(gameObject, true);

        if (detachedItem)
        {
            detachedItem.transform.parent = null;
            detachedItem.SendMessage("OnDropItem", this);
        }

        // An attached unit dies with its carrier unless it is already dead.
        if (AttachedUnit && !AttachedUnit.dead)
            AttachedUnit.Kill(Death.Regular);

        UpdateTexture();
        Show();

        GameOverlay.Instance.RemoveUnit(this);
        PoolService.Destroy(this);
    }

    /// <summary>
    /// Sets the idle time and plays the spawn animation, with the spawn sound unless noSound is
    /// set.
    /// </summary>
    public void OnSpawn(float idleTime, bool noSound=false)
    {
        Settings.SetIdleTime(idleTime);

        if (!noSound)
            Settings.PlaySpawnSound();

        Settings.PlaySpawnAnimation();
    }

    /// <summary>
    /// Creates a Viking from the rule's attached-unit entry at the carrier's facing and level, and
    /// mounts it on the named attachment point.
    /// </summary>
    public void CreateAttachedUnit()
    {
        var attachmentRule = UnitRule.AttachedUnit;
        var unitName = attachmentRule.Unit;
        var unitRule = UnitService.GetRule(unitName);

        AttachedUnit = Stage.Instance.CreateUnit<VikingAI, Viking>(unitRule, Vector2.zero, Facing, Level);

        var attachmentPoint = GetAttachmentPoint(attachmentRule.AttachmentPoint);
        // Parenting without keeping world position, plus the local resets below, pins the attached
        // unit exactly onto the attachment point.
        AttachedUnit.transform.SetParent(attachmentPoint, false);
        AttachedUnit.transform.localPosition = Vector3.zero;
        AttachedUnit.transform.localRotation = Quaternion.identity;
        AttachedUnit.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Unparents the attached unit where it stands and places it on the nearest whole row to its
    /// former attachment point.
    /// </summary>
    public void DetachUnit()
    {
        var attachedTransform = AttachedUnit.transform;
        var attachmentPoint = attachedTransform.parent;

        attachedTransform.SetParent(null, true);
        // Rounds to the nearest row: an attachment point at y 2.6 gives floor(3.1) = 3.
        AttachedUnit.Position = new Vector2(attachedTransform.position.x, (int)Mathf.Floor(0.5f + attachmentPoint.position.y));
        attachedTransform.rotation = Quaternion.identity;
        AttachedUnit = null;
    }
}
