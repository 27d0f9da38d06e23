/*
 * Applies data-driven effect rules from a source to a target. Each effect rule's chance is rolled
 * and its own targeting picks the affected units. Then the whole rule is either wrapped in a
 * DurationEffect for ticked reapplication, or its sub-rules (fx, attacks, heals, buffs, spawns,
 * knockbacks) run. A sub-rule with a positive Delay is queued on DelayedEffects, and
 * ApplyDelayedEffect dispatches such a timed rule by its type. DurationEffect ticks call
 * ApplyEffect again with reapplied set, which skips the wrapping so the sub-rules fire once per
 * tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

/// <summary>
/// This class handles applying effects to targets.
/// </summary>
public class GameEffects : PausableSingleton<GameEffects>
{
    #region Public

    /// <summary>
    /// Applies the effects using given targeting rule.
    /// If there is no targeting rule the given target will be used.
    /// </summary>
    public void ApplyEffects(IEffectSource source, IEffectTarget originalTarget, TargetingRule targeting, IList<ApplyEffectRule> effectRules)
    {
        if (effectRules == null || !effectRules.Any()) return;

        // With a targeting rule, the target is resolved once here, with no previous units to skip,
        // and the result is shared by every rule in the list. Without one, the caller's target
        // passes through unchanged.
        IEffectTarget target = targeting != null ? Targeting.FindTarget(source, originalTarget, targeting, null) : originalTarget;
        ApplyEffects(source, target, effectRules);
    }

    /// <summary>
    /// Applies each rule in list order to the same target. A null entry is logged with its index
    /// and skipped, and a disabled rule is skipped silently, so one bad entry does not stop the
    /// rest.
    /// </summary>
    public void ApplyEffects(IEffectSource source, IEffectTarget target, IList<ApplyEffectRule> effectRules)
    {
        if (effectRules == null || !effectRules.Any()) return;

        for (int i = 0; i < effectRules.Count; i++)
        {
            ApplyEffectRule effectRule = effectRules[i];
            if (effectRule == null)
            {
                Log.ErrorNullRef("GameEffect", "effectRule[" + i + "]");
                continue;
            }

            if(!effectRule.Enabled) continue;

            ApplyEffect(source, target, effectRule);
        }
    }

    /// <summary>
    /// Entry point for a single rule, also used by DurationEffect ticks with reapplied set to true.
    /// A null source, target or rule is logged and nothing happens. The chance is rolled before
    /// targeting, so a failed roll makes no target search. On a tick, both the roll and the
    /// targeting are repeated against the stored target.
    /// </summary>
    public void ApplyEffect(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule, bool reapplied = false)
    {
        if (source == null)
        {
            Log.ErrorNullRef("GameEffect", "source");
            return;
        }

        if (target == null)
        {
            Log.ErrorNullRef("GameEffect", "target");
            return;
        }

        if (effectRule == null)
        {
            Log.ErrorNullRef("GameEffect", "effectRule");
            return;
        }

        if (!Roll(effectRule))
        {
            return;
        }

        IEffectTarget appliedTarget = ApplyTargeting(source, target, effectRule, null);
        DoApplyEffect(source, appliedTarget, effectRule, reapplied);
    }
    #endregion

    #region Private

    /// <summary>
    /// Narrows a target through the rule's own Targeting; with none, the original target is
    /// returned as is. Previous target units reach the search only when SkipPreviousTargets is set;
    /// otherwise null is passed.
    /// </summary>
    private static IEffectTarget ApplyTargeting(IEffectSource source, IEffectTarget originalTarget, ITargetingRule targetingRule, IEnumerable<Unit> previousTargetUnits)
    {
        TargetingRule targeting = targetingRule.Targeting;
        if (targeting == null) return originalTarget;

        return targetingRule.Targeting.SkipPreviousTargets
            ? Targeting.FindTarget(source, originalTarget, targeting, previousTargetUnits)
            : Targeting.FindTarget(source, originalTarget, targeting, null);
    }

    /// <summary>
    /// A first application of a rule with a Duration only registers a DurationEffect and applies
    /// nothing now. Its ticks return with reapplied true and land in the else branch, so a duration
    /// rule never wraps itself again. Sub-rule groups run in the fixed order fx, attacks, heals,
    /// buffs, spawns, knockbacks, then the AI and death overrides.
    /// </summary>
    private void DoApplyEffect(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule, bool reapplied)
    {
        if (!reapplied && effectRule.Duration != null)
        {
            PausableSingleton<DurationEffects>.Instance.Add(new DurationEffect(source, target, effectRule));
        }
        else
        {
            if (effectRule.Fx != null) PlayFx(source, target, effectRule.Fx);

            if (effectRule.Attacks != null) ApplyAttacks(source, target, effectRule);
            if (effectRule.Heals != null) ApplyHeals(source, target, effectRule);
            if (effectRule.Buffs != null) ApplyBuffs(source, target, effectRule);
            if (effectRule.Spawns != null) ApplySpawns(source, target, effectRule);
            if (effectRule.Knockbacks != null) ApplyKnockbacks(source, target, effectRule);
            if (!string.IsNullOrEmpty(effectRule.AI)) SetAI(source, effectRule.AI);
            if (effectRule.OverrideDeath != Death.Regular) SetUnitDeathOverride(source, effectRule.OverrideDeath);
        }
    }

    /// <summary>
    /// Sets the death override on the source's own unit, not on the target. A missing unit is only
    /// a warning. Death.Regular is treated by the caller as no override and never reaches here.
    /// </summary>
    private void SetUnitDeathOverride(IEffectSource source, Death death)
    {
        Unit unit = source.Unit;
        if (unit == null)
        {
            Log.WarnNullRef("GameEffect", "source.Unit", this);
            return;
        }

        if (unit.OverrideDeath == death) return; // Already set.

        unit.OverrideDeath = death;
    }

    /// <summary>
    /// Switches the source's own unit to the named AI; the target is not involved, and nothing
    /// changes when the name already matches.
    /// </summary>
    private void SetAI(IEffectSource source, string aiName)
    {
        Unit unit = source.Unit;
        if (unit == null)
        {
            Log.WarnNullRef("GameEffect", "source.Unit", this);
            return;
        }

        if (unit.AI.ActiveAIName == aiName) return; // Already set.

        unit.AI.ActiveAIName = aiName;
    }

    /// <summary>
    /// Plays each fx of the list in order; an fx with a positive Delay is queued on DelayedEffects
    /// with the current target instead of playing now.
    /// </summary>
    private void PlayFx(IEffectSource source, IEffectTarget target, IList<FxRule> fxRuleList)
    {
        for (int i = 0; i < fxRuleList.Count; i++)
        {
            FxRule fx = fxRuleList[i];
            if (fx.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, fx);
            }
            else
            {
                PlayFx(source, target, fx);
            }
        }
    }

    /// <summary>
    /// Plays one fx now, in this order: its visual; a camera shake when CameraShake is above zero;
    /// a vibration if flagged; the fx's Sound; and, when a SoundTag is set, an impact sound for the
    /// target's units.
    /// </summary>
    public void PlayFx(IEffectSource source, IEffectTarget target, FxRule fx)
    {
        CreateVisual(source, target, fx);

       if(fx.CameraShake > 0.0f)
        {
            PausableSingleton<CameraEffect>.Instance.Shake(fx.CameraShake);
        }

        if(fx.Vibration)
        {
            Singleton<VibrationService>.Instance.Vibrate();
        }

        Singleton<global::Brimedor.Sound>.Instance.Play(fx.Sound);

        if(!string.IsNullOrEmpty(fx.SoundTag))
        {
            ImpactAudioService.PlaySound(fx.SoundTag, target.Units);
        }
    }

    /// <summary>
    /// Returns null when the fx has no Visual name or no prefab is registered under it. An fx
    /// centred on the source or target, with an attachment point and a present unit, is taken from
    /// the pool at that unit's attachment point, offset by VisualX, VisualY. Every other case is
    /// placed in world space, and the result is moved to the front Z layer.
    /// </summary>
    public GameObject CreateVisual(IEffectSource source, IEffectTarget target, FxRule fx)
    {
        if (string.IsNullOrEmpty(fx.Visual)) return null;

        GameObject prefab = EffectRegistry.FindByName(fx.Visual);
        if(prefab == null)
        {
            return null;
        }

        // A prefab without a VisualEffect component counts as pooled. The Pooled flag only matters
        // in the world-space branch, since the attached branches always use the pool.
        bool pooled = true;
        VisualEffect prefabVisual = prefab.GetComponent<VisualEffect>();
        if (prefabVisual != null)
        {
            // HACK: If we somehow have a hard ref to a pooled effect - only instantiate it.
            pooled = prefabVisual.Pooled;
        }

        GameObject visual = null;
        if (fx.CenterAt == RelativeTargetingType.Source && fx.AttachmentPoint != AttachmentPoint.None && source.Unit != null)
        {
            Transform attachmentPoint = FindAttachmentPoint(fx, source.Unit);
            visual = PoolService.GetVisualEffect(prefab, attachmentPoint, new Vector3(fx.VisualX, fx.VisualY)).GameObject;
        }
        else if (fx.CenterAt == RelativeTargetingType.Target && fx.AttachmentPoint != AttachmentPoint.None && target.Unit != null)
        {
            Transform attachmentPoint = FindAttachmentPoint(fx, target.Unit);
            visual = PoolService.GetVisualEffect(prefab, attachmentPoint, new Vector3(fx.VisualX, fx.VisualY)).GameObject;
        }
        else // Create effect in world space.
        {
            // The offset is added to the source position when centred on the source, otherwise to
            // the target position when there is a target; with neither, the offset alone is used.
            // For example, offset (0, 1) on a target at (3, 2) gives (3, 3).
            Vector2 position = new Vector2(fx.VisualX, fx.VisualY);
            if (fx.CenterAt == RelativeTargetingType.Source) position += source.Position;
            else if (target != null) position += target.Position;

            visual = pooled ? PoolService.GetVisualEffect(prefab).GameObject : UnityEngine.Object.Instantiate(prefab);

            visual.transform.position = position;
        }

        visual.transform.SetZ(ZSorter.GetFrontZ());
        return visual;
    }

    /// <summary>
    /// Returns the attachment point, or reverts to unit root if not found.
    /// </summary>
    private static Transform FindAttachmentPoint(FxRule fx, Unit unit)
    {
        Transform attachmentPoint = unit.GetAttachmentPoint(fx.AttachmentPoint);
        if (attachmentPoint != null) return attachmentPoint;

        attachmentPoint = unit.Transform;

        return attachmentPoint;
    }

    /// <summary>
    /// Runs each spawn rule in order, queueing those with a positive Delay on DelayedEffects.
    /// </summary>
    private void ApplySpawns(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule)
    {
        foreach (ApplySpawnRule spawn in effectRule.Spawns)
        {
            if (spawn.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, spawn);
            }
            else
            {
                ApplySpawn(source, target, spawn);
            }
        }
    }

    /// <summary>
    /// A spawn rule can carry both a projectile and a viking, and each part present is spawned,
    /// projectile first. The projectile starts at a column-based position, while the viking is
    /// placed around the target's position.
    /// </summary>
    private void ApplySpawn(IEffectSource source, IEffectTarget target, ApplySpawnRule spawn)
    {
        if (spawn.Projectile != null)
        {
            Vector2 spawnPosition = FindProjectileSpawnPosition(source, spawn);

            SpawnProjectile(source, target, spawn, spawnPosition);
        }

        if (spawn.Viking != null)
        {
            // The viking spawns around the target's position.
            SpawnViking(source, spawn, target.Position);
        }
    }

    /// <summary>
    /// Looks the viking's unit rule up by name in Rules.Units; an unknown name is logged and
    /// nothing spawns.
    /// </summary>
    private void SpawnViking(IEffectSource source, ApplySpawnRule spawn, Vector2 position)
    {
        SpawnVikingRule spawnViking = spawn.Viking;
        string unitName = spawnViking.Name;

        UnitRule unitRule = Rules.Units.TryGetValue(unitName);
        if(unitRule == null)
        {
            Log.ErrorNullRef("GameEffect", unitName, this);
            return;
        }

        // Each axis gets an independent random offset from its Min/Max range, then the stage
        // clamps the Y. For example, target (4, 2) with X offsets 0..1 and Y offsets -1..1 lands
        // within x 4..5, y 1..3 before clamping.
        Vector2 spawnPosition = new Vector2(position.x + UnityEngine.Random.Range(spawnViking.MinXOffset, spawnViking.MaxXOffset), position.y + UnityEngine.Random.Range(spawnViking.MinYOffset, spawnViking.MaxYOffset));
        
        spawnPosition =  PausableSingleton<Stage>.Instance.ClampY(spawnPosition);

        // The sword level is the source unit's rule Index minus one (Index 3 gives 2), or 0 when
        // the source has no unit.
        int swordLevel = source.Unit != null ? source.Unit.Rule.Index - 1 : 0;
        PausableSingleton<Stage>.Instance.AddViking(unitRule, spawnPosition, swordLevel);

    }

    /// <summary>
    /// An unregistered projectile name is logged and nothing spawns. A TriLane projectile fires a
    /// copy with row shift 0, plus shift 1 when the source row is at least the field's minimum Y
    /// plus one, and shift -1 when it is at most the maximum Y minus one. A source on an edge row
    /// therefore fires two copies; any other type fires one copy with shift 0.
    /// </summary>
    private void SpawnProjectile(IEffectSource source, IEffectTarget target, ApplySpawnRule spawn, Vector2 spawnPosition)
    {
        String projectileName = spawn.Projectile.Name;

        ProjectileDesc projectileDesc = ProjectileRegistry.FindByName(projectileName);
        if (projectileDesc == null)
        {
            Log.ErrorNullRef("GameEffect", projectileName, this);
            return;
        }

        if (spawn.Projectile.Type == ProjectileType.TriLane)
        {
            if(source.Grid.y >= PausableSingleton<Stage>.Instance.TotalField.min.y + 1) {
                SpawnProjectile(source, target, spawn, spawnPosition, projectileDesc, 1);
            }
            SpawnProjectile(source, target, spawn, spawnPosition, projectileDesc, 0);
            if(source.Grid.y <= PausableSingleton<Stage>.Instance.TotalField.max.y - 1) {
                SpawnProjectile(source, target, spawn, spawnPosition, projectileDesc, -1);
            }
        }
        else {
            SpawnProjectile(source, target, spawn, spawnPosition, projectileDesc, 0);
        }
    }

    /// <summary>
    /// Creates the projectile at the spawn position through the stage and hands it the source,
    /// target, spawn rule and row shift.
    /// </summary>
    private static void SpawnProjectile(IEffectSource source, IEffectTarget target, ApplySpawnRule spawn, Vector2 spawnPosition, ProjectileDesc projectileDesc, int rowShift) {
        Projectile newProjectile = PausableSingleton<Stage>.Instance.CreateProjectile(projectileDesc, spawnPosition);
        newProjectile.Initialize(source, target, spawn, rowShift);
    }

    /// <summary>
    /// OffScreenLeft uses x -4 and OffScreenRight one unit past the field's maximum X, both on the
    /// source's grid row. Default uses the x of the source unit's projectile point with the unit's
    /// y, or the source position when there is no unit. Any other value falls back to the source
    /// position.
    /// </summary>
    private static Vector2 FindProjectileSpawnPosition(IEffectSource source, ApplySpawnRule spawn)
    {
        Vector2 spawnPosition;
        switch (spawn.Column)
        {
            case ColumnSpawnType.OffScreenLeft:
                spawnPosition = new Vector2(-4, source.Grid.y);
                break;

            case ColumnSpawnType.OffScreenRight:
                spawnPosition = new Vector2(PausableSingleton<Stage>.Instance.TotalField.max.x + 1, source.Grid.y);
                break;

            case ColumnSpawnType.Default:
                if (source.Unit != null)
                {
                    spawnPosition = new Vector2(source.Unit.ProjectilePoint.position.x, source.Unit.Position.y);
                }
                else
                {
                    spawnPosition = source.Position;
                }
                break;
            default:
                spawnPosition = source.Position;
                break;
        }
        return spawnPosition;
    }

    /// <summary>
    /// Runs the attacks in order, collecting the units hit so far so that a later attack whose
    /// targeting sets SkipPreviousTargets can avoid them. Hits are only added when another attack
    /// follows and this one resolved a target; hits {A} then {A, B} give {A, B}. Delayed attacks
    /// are queued and add nothing.
    /// </summary>
    private void ApplyAttacks(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule)
    {
        IEnumerable<Unit> previousTargets = null;

        for (int i = 0; i < effectRule.Attacks.Count; ++i)
        {
            ApplyAttackRule attackRule = effectRule.Attacks[i];
            if (attackRule.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, attackRule);
            }
            else
            {
                IEffectTarget appliedTarget = ApplyAttack(source, target, previousTargets, attackRule);

                // Update the previous targets.
                if (effectRule.Attacks.Count > i + 1 && appliedTarget.HasTarget)
                {
                    previousTargets = previousTargets == null
                        ? appliedTarget.Units
                        : previousTargets.Union(appliedTarget.Units);
                }
            }
        }
    }

    /// <summary>
    /// A disabled rule returns the empty target. Fx play on the resolved target even when it holds
    /// no units, and only after that does an empty result stop the attack.
    /// </summary>
    private IEffectTarget ApplyAttack(IEffectSource source, IEffectTarget target, IEnumerable<Unit> previousTargets, ApplyAttackRule attackRule)
    {
        if (!attackRule.Enabled)
            return NoEffectTarget.Default;

        IEffectTarget appliedTarget = ApplyTargeting(source, target, attackRule, previousTargets);

        if (attackRule.Fx != null)
            PlayFx(source, appliedTarget, attackRule.Fx);

        // Do not apply attack to no targets.
        if (appliedTarget.Units == null || appliedTarget.Units.Count == 0)
            return NoEffectTarget.Default;

        // Damage is scaled by 1 + DamageBonus, clamped to 0.1..10, and rounded up; a critical roll
        // then doubles it. Damage 10 with bonus 0.25 gives ceil(12.5) = 13, or 26 on a critical. A
        // bonus of -2 clamps to 0.1 and gives 1.
        int damage = Mathf.CeilToInt(attackRule.Damage * Mathf.Clamp(1 + source.DamageBonus, 0.1f, 10.0f));
        if (source.CriticalChance > 0 && UnityEngine.Random.value < source.CriticalChance)
        {
            damage *= 2;    // Critical hit.
        }

        // One HitArgs, with damage and the critical result already decided, is shared by every
        // unit hit, so all targets take the same damage.
        HitArgs hitArgs = new HitArgs
        {
            Source = source,
            Attacker = source.Unit,
            AttackType = attackRule.AttackType,
            Damage = damage,
            TriggerInjured = attackRule.TriggerInjured,
            TriggerMeleeReflect = attackRule.TriggerMeleeReflect,
            AttackRule = attackRule,
            OneShot = attackRule.InstaKill,
            Death = attackRule.Death
        };

        // Null or dead units are skipped. The returned target still lists every resolved unit,
        // skipped ones included, for the caller's previous-target tracking.
        for (int i = 0; i < appliedTarget.Units.Count; ++i)
        {
            Unit unit = appliedTarget.Units[i];

            if (unit == null || unit.Dead)
                continue;

            unit.Hit(hitArgs);
        }

        return appliedTarget;
    }

    /// <summary>
    /// Runs each knockback in order, queueing those with a positive Delay on DelayedEffects.
    /// </summary>
    private void ApplyKnockbacks(IEffectSource source, IEffectTarget target, ApplyEffectRule effectRule)
    {
        for (int i = 0; i < effectRule.Knockbacks.Count; ++i)
        {
            ApplyKnockbackRule knockbackRule = effectRule.Knockbacks[i];
            if (knockbackRule.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, knockbackRule);
            }
            else
            {
                ApplyKnockback(source, target, knockbackRule);
            }
        }
    }

    /// <summary>
    /// A disabled rule or a Distance of zero or less does nothing, and both are checked before any
    /// target search.
    /// </summary>
    private void ApplyKnockback(IEffectSource source, IEffectTarget target, ApplyKnockbackRule knockbackRule)
    {
        if (!knockbackRule.Enabled) return;

        if (knockbackRule.Distance <= 0.0f) return;

        IEffectTarget appliedTarget = ApplyTargeting(source, target, knockbackRule, null);

        if (appliedTarget.Units == null || appliedTarget.Units.Count == 0) return;

        // Apply the effect to targets.
        for (int i = 0; i < appliedTarget.Units.Count; ++i)
        {
            Unit unit = appliedTarget.Units[i];

            ApplyKnockbackToUnit(source, unit, knockbackRule);
        }
    }

    /// <summary>
    /// Knocks one unit back only if it is alive, has an AI, and that AI's object has a
    /// MoveKnockbackAbility. The chance is rolled per unit, so in a group some units can be pushed
    /// and others not.
    /// </summary>
    private static void ApplyKnockbackToUnit(IEffectSource source, Unit unit, ApplyKnockbackRule knockbackRule)
    {
        if (unit == null || unit.Dead) return;

        AI ai = unit.AI;
        if (ai == null) return;

        // Hack: Specific to knockback for viking or a monster..only applies knockback if has ability named MoveKnockback
        MoveKnockbackAbility knockbackAbility = ai.GetComponent<MoveKnockbackAbility>();
        if (!knockbackAbility) return;

        if (!Roll(knockbackRule)) return;

        // A source facing left pushes toward +x, and any other facing pushes toward -x. A unit at
        // x 5 with Distance 2 and the source facing left goes to x 7.
        Vector2 direction = source.Facing == Facing.Left ? Vector2.right : -Vector2.right;
        Vector2 destination = unit.Position + (direction * knockbackRule.Distance);

        // The disable buff is applied for the knockback's Duration before the knockback ability is
        // cast with the destination, the height and that same duration.
        unit.Buffs.ApplyBuff(BuffEffectType.DISABLE_BUFF, knockbackRule.Duration, 0);
        ai.Cast(knockbackAbility, new AbilityArgs
        {
            Position = destination,
            Height = knockbackRule.Height,
            Duration = knockbackRule.Duration,
        });
    }

    /// <summary>
    /// Runs each heal in order, queueing those with a positive Delay on DelayedEffects.
    /// </summary>
    private void ApplyHeals(IEffectSource source, IEffectTarget target, ApplyEffectRule applyEffectRule)
    {
        for (int i = 0; i < applyEffectRule.Heals.Count; ++i)
        {
            ApplyHealRule healRule = applyEffectRule.Heals[i];
            if (healRule.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, healRule);
            }
            else
            {
                ApplyHeal(source, target, healRule);
            }
        }
    }

    /// <summary>
    /// Heals every living resolved unit by the rule's Heal amount; unlike buffs and knockbacks, no
    /// chance is rolled.
    /// </summary>
    private void ApplyHeal(IEffectSource source, IEffectTarget target, ApplyHealRule healRule)
    {
        if (!healRule.Enabled) return;

        IEffectTarget appliedTarget = ApplyTargeting(source, target, healRule, null);

        if (appliedTarget.Units == null) return;

        // Apply the effect to targets.
        for (int i = 0; i < appliedTarget.Units.Count; ++i)
        {
            Unit unit = appliedTarget.Units[i];

            if (unit == null || unit.Dead)
                continue;

            unit.Heal(healRule.Heal);
        }
    }

    private void ApplyBuffs(IEffectSource source, IEffectTarget target, ApplyEffectRule applyEffectRule)
    {
        for (int i = 0; i < applyEffectRule.Buffs.Count; ++i)
        {
            ApplyBuffRule buffRule = applyEffectRule.Buffs[i];
            if (buffRule.Delay > 0.0f)
            {
                PausableSingleton<DelayedEffects>.Instance.Add(source, target, buffRule);
            }
            else
            {
                ApplyBuff(source, target, buffRule);
            }
        }
    }

    /// <summary>
    /// HasBuff holds if the unit has any listed buff, and NotHasBuff holds if it lacks at least one
    /// of them. An empty list yields false for both, and any other type never sets the result.
    /// </summary>
    private bool BuffConditionsApply(Unit target, ApplyBuffRule buffRule)
    {
        BuffConditionRule condition = buffRule.BuffCondition;
        bool conditionApplies = false;

        foreach(var buff in condition.Buffs)
        {
            switch(condition.Type)
            {
                case BuffConditionType.HasBuff: 
                    conditionApplies = target.Buffs.HasBuff(buff) ? true : conditionApplies;
                    break;
                case BuffConditionType.NotHasBuff: 
                    conditionApplies = target.Buffs.HasBuff(buff) ? conditionApplies : true;
                    break;
            }
        }

        return conditionApplies;
    }

    /// <summary>
    /// A disabled rule or a Chance of zero or less stops before any target search. A null resolved
    /// target is logged, while an empty one returns quietly.
    /// </summary>
    private void ApplyBuff(IEffectSource source, IEffectTarget target, ApplyBuffRule applyBuffRule)
    {
        if (!applyBuffRule.Enabled) return;
        if (applyBuffRule.Chance <= 0.0f) return; // Don't apply

        IEffectTarget appliedTarget = ApplyTargeting(source, target, applyBuffRule, null);
        if (appliedTarget == null)
        {
            Log.ErrorNullRef("GameEffect", "buffTarget", this);
            return;
        }

        if(!appliedTarget.HasTarget)
        {
            return;
        }

        if (appliedTarget.Units == null) return;

        // Apply the effect to targets.
        for (int i = 0; i < appliedTarget.Units.Count; ++i)
        {
            Unit unit = appliedTarget.Units[i];

            if (unit == null || unit.Dead)
                continue;

            // A unit passes when the rule has no condition, or when the condition holds for that
            // unit.
            if(applyBuffRule.BuffCondition == null || BuffConditionsApply(unit, applyBuffRule))
            {
                ApplyBuffToUnit(applyBuffRule, unit);
            }
            
        }
    }

    /// <summary>
    /// Rolls the chance per unit, then either expires the named buff or applies it with the rule's
    /// Duration and FlatShieldBonus.
    /// </summary>
    private static void ApplyBuffToUnit(ApplyBuffRule applyBuffRule, Unit unit)
    {
        if (!Roll(applyBuffRule))
        {
            return;
        }

        if (applyBuffRule.Remove)
        {
            unit.Buffs.ExpireBuff(applyBuffRule.Buff);
        }
        else
        {
            unit.Buffs.ApplyBuff(applyBuffRule.Buff, applyBuffRule.Duration, applyBuffRule.FlatShieldBonus);
        }
    }

    /// <returns>True if the chance roll succeeded.</returns>
    private static bool Roll(IChanceRule chanceRule)
    {
        // A chance of 1 or more always succeeds, and 0 or less always fails, without drawing a
        // random number. Otherwise success needs Random.value at or below the chance, so 0.3
        // succeeds about 30% of the time.
        float chance = chanceRule.Chance;
        if (chance >= 1.0f) return true;
        if (chance <= 0.0f) return false;

        float rand = UnityEngine.Random.value;
        if (rand <= chance)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Duration/Delayed Effects

    /// <summary>
    /// Applies the given delayed effect.
    /// </summary>
    public void ApplyDelayedEffect(IEffectSource source, IEffectTarget target, ITimedRule rule)
    {
        // Casts the rule to the class matching its Type and runs that single sub-rule; attacks run
        // with no previous targets. An unlisted type throws ArgumentOutOfRangeException carrying
        // the type's name.
        switch (rule.Type)
        {
            case RuleType.ApplyAttack:
                ApplyAttack(source, target, null, rule as ApplyAttackRule);
                break;
            case RuleType.ApplyBuff:
                ApplyBuff(source, target, rule as ApplyBuffRule);
                break;
            case RuleType.ApplyHeal:
                ApplyHeal(source, target, rule as ApplyHealRule);
                break;
            case RuleType.ApplyKnockback:
                ApplyKnockback(source, target, rule as ApplyKnockbackRule);
                break;
            case RuleType.ApplySpawn:
                ApplySpawn(source, target, rule as ApplySpawnRule);
                break;
            case RuleType.Fx:
                PlayFx(source, target, rule as FxRule);
                break;
            default:
                throw new ArgumentOutOfRangeException(rule.Type.ToString());
        }
    }

    #endregion
}
