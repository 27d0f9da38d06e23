/*
 * Keeps a unit's active buffs and derives from them its status flags, shields, damage modifiers
 * and tint and visual effects. ApplyBuff looks a rule up by name, adds a new buff or lengthens an
 * existing one, and sets its shield. Adding a buff queues the expiry of buffs it removes and
 * raises BuffStatusesAdded for newly set flags. Expiry is deferred: Update, ExpireBuff,
 * ExpireBuffs and HitShield only queue names, and RemoveExpiredBuffs later stops visuals, runs
 * OnExpired fx and effects, drops the buffs, recomputes the status and raises BuffStatusesRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TrollsModel.Rules;
using UnityEngine;

public class BuffSet
{

    /// <summary>
    /// Upper bound for the multiplier built in GetVulnerableModifiers.
    /// </summary>
    private const float MaxDamageMultiplier = 4.0f;

    public static readonly List<StatusEffectMask> AllStatusEffectTypes;
    /// <summary>
    /// Pooled visuals started when each buff was applied, keyed by buff name so they can be stopped
    /// when that name expires.
    /// </summary>
    private readonly Dictionary<string, List<BaseVisualEffect>> visualEffects = new Dictionary<string, List<BaseVisualEffect>>();
    private readonly List<Buff> buffs = new List<Buff>();
    /// <summary>
    /// Names waiting for expiry; RemoveExpiredBuffs handles them and then empties the list.
    /// </summary>
    private readonly List<string> expiredBuffs = new List<string>();

    static BuffSet()
    {
        // Every status flag except None.
        AllStatusEffectTypes = new List<StatusEffectMask>((StatusEffectMask[])Enum.GetValues(typeof(StatusEffectMask)));
        AllStatusEffectTypes.Remove(StatusEffectMask.None);
    }

    public BuffSet(Unit unit)
    {
        Unit = unit;
    }

    public event Action<StatusEffectMask> BuffStatusesAdded;
    public event Action<StatusEffectMask> BuffStatusesRemoved;

    private Unit Unit { get; set; }
    private StatusEffectMask CurrentStatus { get; set; }

    public bool HasStatusEffect(StatusEffectMask statusEffect)
    {
        // True when any bit of the given mask is currently set.
        return (CurrentStatus & statusEffect) > 0;
    }

    public void ApplyBuff(BuffEffectType buffType, float duration, int flatShieldBonus = 0)
    {
        // The enum value's name is used as the buff name.
        ApplyBuff(buffType.ToString(), duration, flatShieldBonus);
    }

    public void ApplyBuff(string buffName, float duration, int flatShieldBonus = 0)
    {
        var buffRule = Rules.Buffs.TryGetValue(buffName);

        if (buffRule == null)
        {
            Log.Error("Buff", ErrorCode.UNDEFINED, Unit + ": Buff '" + buffName + "' not found.");
            return;
        }

        var existingBuff = FindBuff(buffName);

        // A new buff goes through AddBuff, which may turn it away because of immunity. A refresh
        // only ever lengthens the buff: a duration of 3 on a buff with 5 left keeps 5.
        if (existingBuff == null)
        {
            // found a new buff
            existingBuff = new Buff(Unit) { Rule = buffRule, TimeLeft = duration };
            AddBuff(existingBuff);
        }
        else if (duration > existingBuff.TimeLeft)
        {
            // refreshing an already found buff
            existingBuff.TimeLeft = duration;
        }

        // apply a decent shield right away, else you might die from a big hit that occur just after you pick up this buff that contains shield
        ApplyShield(existingBuff, flatShieldBonus);

    }

    private Buff FindBuff(string buffName)
    {
        return buffs.FirstOrDefault(buff => buff.Name == buffName);
    }

    /// <summary>
    /// Each shield effect gives ceil(MaxHitPoints × Bonus) + FlatBonus + flatShieldBonus, and the
    /// buff keeps the largest value it has seen, so reapplying never lowers its shield. For
    /// example, 250 max hit points, Bonus 0.1, FlatBonus 10 and a bonus of 5 give 25 + 15 = 40.
    /// </summary>
    private void ApplyShield(Buff buff, int flatShieldBonus)
    {
        var effects = buff.Rule.Effects;
        if (effects == null || effects.Count == 0)
            return;

        var rules = effects.Where(rule => rule.Type == BuffEffectType.Shield);

        foreach (var rule in rules)
        {

            if (rule == null)
                continue;

            var bonus = Mathf.CeilToInt(Unit.MaxHitPoints * rule.Bonus);
            var flatBonus = rule.FlatBonus + flatShieldBonus;
            var totalShieldValue = flatBonus + bonus;

            buff.Shield = Mathf.Max(buff.Shield, totalShieldValue);
        }
    }

    /// <summary>
    /// A buff is dropped without notice if the unit is immune to that name, or if an active buff
    /// grants temporary immunity to it.
    /// </summary>
    private void AddBuff(Buff buff)
    {

        if (Unit.IsImmuneToBuff(buff.Name))
            return;

        if (IsTemporarilyBuffImmune(buff))
            return;

        DoAddBuff(buff);

    }

    private void DoAddBuff(Buff buff)
    {

        var buffRule = buff.Rule;

        // expire the buffs that this buff removes

        if (buffRule.RemovesBuffs != null && buffRule.RemovesBuffs.Count > 0)
        {
            // The removed buffs are only queued here and leave the list on the next
            // RemoveExpiredBuffs.
            ExpireBuffs(buffRule.RemovesBuffs);
        }

        // Keeps the rule's bits that are not already set: Status Stun|Shield against current
        // Shield gives Stun, so the event reports only new flags.
        var newStatusFlags = buffRule.Status & (buffRule.Status ^ CurrentStatus);

        buffs.Add(buff);

        // Tint is recomputed once the buff is in the list, so a buff with colour settings takes
        // effect at once.
        UpdateFx();

        //play on apply fx
        PlayOnApplyFx(buffRule);

        if (newStatusFlags != StatusEffectMask.None)
        {
            AddStatusFlags(newStatusFlags);
        }
    }

    private void PlayOnApplyFx(BuffRule buffRule)
    {
        var fx = buffRule.Fx;
        if (fx == null)
            return;

        var visuals = fx.Visuals;
        if (visuals == null)
            return;

        for (int i = 0; i < visuals.Length; i++)
        {
            var visualEffect = CreateVisualEffect(visuals[i]);
            if (visualEffect == null)
            {
                return;
            }
            // Each created visual is stored under the buff name so StopAllExpiredVisualEffects can
            // stop it later.
            StoreVisualEffect(buffRule.Name, visualEffect);
        }
    }

    private void StoreVisualEffect(string buffName, BaseVisualEffect visualEffect)
    {

        var entries = visualEffects.TryGetValue(buffName);
        if (entries == null)
        {
            entries = new List<BaseVisualEffect>();
            visualEffects[buffName] = entries;
        }
        entries.Add(visualEffect);
    }

    private void PlayOnExpiredEffect(Buff buff)
    {

        var rule = buff.Rule;
        if (rule == null)
            return;

        var expireEffect = rule.OnExpired;
        if (expireEffect == null || expireEffect.Count == 0)
            return;


        // The unit is both the source and the target of its own OnExpired effects.
        GameEffects.Instance.ApplyEffects(buff.Unit.Source, buff.Unit.Target, expireEffect);

    }

    private void PlayOnExpiredFx(BuffRule buffRule)
    {
        var fx = buffRule.Fx;
        if (fx == null)
            return;

        var visuals = fx.OnExpired;
        if (visuals == null || visuals.Length == 0)
            return;

        // no need to store the visual effects since they're not threatning
        for (int i = 0; i < visuals.Length; i++)
        {
            CreateVisualEffect(visuals[i]);
        }
    }

    /// <summary>
    /// Returns null when the rule names no visual or the registry has no effect of that name; the
    /// unit's transform is the parent when the attachment point is not found.
    /// </summary>
    private BaseVisualEffect CreateVisualEffect(BuffFxVisualRule buffFxVisualRule)
    {
        if (buffFxVisualRule.Visual == null)
            return null;

        var effectObject = Brimedor.EffectRegistry.FindByName(buffFxVisualRule.Visual);

        if (effectObject == null)
            return null;

        var parent = Unit.GetAttachmentPoint(buffFxVisualRule.AttachmentPoint);

        if (parent == null)
            parent = Unit.Transform;

        return PoolService.GetVisualEffect(effectObject, parent, default(Vector3));

    }

    /// <summary>
    /// Stops every stored visual for each expired name and empties the stored list for that name.
    /// </summary>
    private void StopAllExpiredVisualEffects()
    {
        for (int i = 0; i < expiredBuffs.Count; i++)
        {
            var expiredBuff = expiredBuffs[i];
            var entries = visualEffects.TryGetValue(expiredBuff);
            if (entries == null)
                continue;

            for (int j = 0; j < entries.Count; j++)
            {
                entries[j].Stop();
            }
            entries.Clear();
        }
    }

    /// <summary>
    /// Only queues the names; the buffs stay active until RemoveExpiredBuffs runs.
    /// </summary>
    public void ExpireBuffs(List<string> buffNames)
    {
        if (buffNames == null || buffNames.Count == 0)
            return;

        expiredBuffs.AddRange(buffNames);
    }

    /// <summary>
    /// The first buff in list order that sets a four-part colour, a positive decolor or a positive
    /// overbright applies its settings, and the method returns. Later buffs are ignored, and the
    /// material is reset only when no buff sets any of these.
    /// </summary>
    private void UpdateFx()
    {

        for (int i = 0; i < buffs.Count; i++)
        {

            var buff = buffs[i];

            var rule = buff.Rule.Fx;
            if (rule == null)
                continue;

            var updatedValue = false;
            var color = rule.Color;
            if (color != null && color.Length == 4)
            {
                Unit.Settings.MaterialEffect.SetColor(new Color(color[0], color[1], color[2], color[3]));
                updatedValue = true;
            }

            var decolor = rule.Decolor;
            if (decolor > 0)
            {
                Unit.Settings.MaterialEffect.SetDecolor(decolor);
                updatedValue = true;
            }

            var overbright = rule.Overbright;
            if (overbright > 0)
            {
                Unit.Settings.MaterialEffect.SetOverbright(overbright);
                updatedValue = true;
            }

            if (updatedValue)
                return;
        }

        Unit.Settings.MaterialEffect.ResetValues();
    }

    private void AddStatusFlags(StatusEffectMask newStatusFlags)
    {
        CurrentStatus |= newStatusFlags;
        if (BuffStatusesAdded != null)
        {
            BuffStatusesAdded(newStatusFlags);
        }
    }

    /// <summary>
    /// Blocking applies only while the BuffImmune flag is set, and only if an active BuffImmune
    /// buff also lists this name in its RemovesBuffs.
    /// </summary>
    private bool IsTemporarilyBuffImmune(Buff buff)
    {
        if (buff == null)
        {
            Log.ErrorNullRef("Buff", "buff");
            return false;
        }

        if (!HasStatusEffect(StatusEffectMask.BuffImmune))
            return false;

        return buffs.Any(currentBuff => RuleGivesTemporaryImmunityToBuff(currentBuff.Rule, buff.Name));
    }

    private static bool RuleGivesTemporaryImmunityToBuff(BuffRule rule, string buffName)
    {
        return (rule.Status & StatusEffectMask.BuffImmune) > 0 &&
               rule.RemovesBuffs != null &&
               rule.RemovesBuffs.Contains(buffName);
    }

    public void ExpireBuff(string buffName)
    {
        // Only queues the name; duplicates are harmless, since a later lookup for the name finds
        // nothing.
        expiredBuffs.Add(buffName);
    }

    /// <summary>
    /// Adds the non-negative flat and percentage parts of all Vulnerable effects. The multiplier
    /// starts at 1 and is clamped to 1–4: Bonus 0.5 and 2.0 give 3.5, and another 1.0 would give
    /// 4.5, clamped to 4.
    /// </summary>
    public void GetVulnerableModifiers(out int damageIncrease, out float damageMultiplier)
    {
        damageIncrease = 0;
        damageMultiplier = 1;

        foreach (var rule in Effects)
        {
            if (rule == null || rule.Type != BuffEffectType.Vulnerable)
                continue;

            // Buff number of allowed values (adds numbers)
            var flatBonus = rule.FlatBonus;
            if (flatBonus >= 0)
            {
                damageIncrease += rule.FlatBonus;
            }

            // Buff percentage of allowed values (add percentages then translate value to +X% multiplier)
            var bonus = rule.Bonus;
            if (bonus >= 0f)
            {
                damageMultiplier += bonus;
            }
        }

        damageMultiplier = Mathf.Clamp(damageMultiplier, 1, MaxDamageMultiplier);
    }

    /// <summary>
    /// Unlike the Vulnerable sum, negative flat bonuses are included here and can lower the total.
    /// </summary>
    public int GetFlatBonus(BuffEffectType buffType)
    {
        if (buffs.Count == 0)
            return 0;

        var flatBonus = 0;
        foreach (var rule in Effects)
        {
            if (rule == null || rule.Type != buffType)
                continue;

            flatBonus += rule.FlatBonus;

        }

        return flatBonus;
    }

    public float GetBonus(BuffEffectType buffType)
    {
        if (buffs.Count == 0)
            return 0;

        var bonus = 0f;
        foreach (var rule in Effects)
        {
            if (rule == null || rule.Type != buffType)
                continue;

            bonus += rule.Bonus;
        }

        return bonus;
    }

    private IEnumerable<BuffEffectRule> BuffEffects(BuffEffectType buffType)
    {
        return Effects.Where(effect => effect.Type == buffType);
    }

    private bool HasBuffEffect(BuffEffectType buffType)
    {
        return Effects.Any(effect => effect.Type == buffType);
    }

    /// <summary>
    /// Flattens the effect lists of all buffs, skipping buffs without one; the same effect type on
    /// two different buffs counts twice.
    /// </summary>
    private IEnumerable<BuffEffectRule> Effects
    {
        get { return buffs.Where(buff => buff.Rule.Effects != null).SelectMany(buff => buff.Rule.Effects); }
    }

    private void GetModifiers(BuffEffectType buffType, out int flatBonus, out float bonus)
    {
        flatBonus = 0;
        bonus = 0f;
        if (buffs.Count == 0)
            return;
        foreach (var rule in Effects)
        {
            if (rule == null || rule.Type != buffType)
                continue;

            flatBonus += rule.FlatBonus;
            bonus += rule.Bonus;
        }
    }

    /// <summary>
    /// Walks the buffs backwards, skipping slots past the current end if the list has shrunk and
    /// stopping once the unit is dead. Newly expired names are queued. RemoveExpiredBuffs runs even
    /// with no buffs, so names queued elsewhere are still handled.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (buffs.Count > 0)
        {

            for (int i = buffs.Count - 1; i >= 0; i--)
            {

                if (i >= buffs.Count)
                    continue;

                var buff = buffs[i];
                if (buff == null)
                    continue;

                if (Unit.Dead)
                    break;

                if (buff.Expired)
                    continue;

                buff.Update(deltaTime);

                if (!buff.Expired)
                    continue;

                expiredBuffs.Add(buff.Name);
            }
        }

        RemoveExpiredBuffs();
    }

    private void RemoveExpiredBuffs()
    {
        if (expiredBuffs.Count <= 0)
            return;

        // Visuals are stopped for every queued name, even ones whose buff is no longer in the
        // list.
        StopAllExpiredVisualEffects();

        var statusChanged = 0;
        for (int i = 0; i < expiredBuffs.Count; i++)
        {
            var expiredBuffName = expiredBuffs[i];
            if (string.IsNullOrEmpty(expiredBuffName))
                continue;

            // A name with no matching buff, such as one queued twice, is skipped.
            var expiredBuff = buffs.FirstOrDefault(entry => entry.Name == expiredBuffName);
            if (expiredBuff == null)
                continue;

            // play OnExpired fx
            PlayOnExpiredFx(expiredBuff.Rule);

            // execute OnExpired effect
            PlayOnExpiredEffect(expiredBuff);

            // remove buff from list
            buffs.Remove(expiredBuff);

            // count that we removed buff. We need to update current status accordingly
            statusChanged++;

        }

        if (statusChanged > 0)
            UpdateCurrentStatusAfterExpire();

        expiredBuffs.Clear();

        UpdateFx();

    }

    private void UpdateCurrentStatusAfterExpire()
    {

        var newStatus = ComputeStatusEffectMask;

        // Keeps the bits set now but missing from the recomputed mask: current Stun|Shield against
        // new Shield gives Stun. When nothing is cleared, the status and events are left alone.
        var statusEffectRemoved = CurrentStatus & (newStatus ^ CurrentStatus);

        if (statusEffectRemoved == 0)
            return;

        // update current status
        CurrentStatus = newStatus;

        if (BuffStatusesRemoved != null)
        {
            BuffStatusesRemoved(statusEffectRemoved);
        }
    }

    private StatusEffectMask ComputeStatusEffectMask
    {
        get
        {
            return buffs.Select(buff => buff.Rule.Status).Aggregate(StatusEffectMask.None, (current, status) => current | status);
        }
    }

    public bool CanAttack
    {
        // Stun or Freeze blocks both attacking and moving.
        get { return (CurrentStatus & (StatusEffectMask.Stun | StatusEffectMask.Freeze)) == 0; }
    }

    public bool CanMove
    {
        get { return (CurrentStatus & (StatusEffectMask.Stun | StatusEffectMask.Freeze)) == 0; }
    }

    public bool IsDamageImmune
    {
        get { return HasBuffEffect(BuffEffectType.DamageImmune); }
    }

    /// <summary>
    /// Lists each buff as its name, an optional " +shield" and the time left to one decimal,
    /// separated by spaces, with the trailing space trimmed; for example "Poison(2.5) Guard
    /// +40(1.0)".
    /// </summary>
    public string DebugStatusString
    {
        get
        {
            if (buffs.Count == 0)
                return string.Empty;

            var sb = new StringBuilder();
            foreach (var buff in buffs)
            {
                sb.Append(buff.Name);
                if (buff.Shield > 0)
                {
                    sb.Append(" +").Append(buff.Shield);
                }
                sb.Append(string.Format("({0:F1}) ", buff.TimeLeft));
            }
            if (sb.Length > 0)
                sb.Length--;

            return sb.ToString();
        }
    }

    /// <summary>
    /// Sum of the positive shields over all buffs.
    /// </summary>
    public int Shield
    {
        get
        {

            if (buffs.Count == 0)
                return 0;

            var totalShield = 0;

            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].Shield <= 0)
                    continue;

                totalShield += buffs[i].Shield;

            }

            return totalShield;
        }
    }

    /// <summary>
    /// Returns the damage left after shields, or the full damage when the Shield flag is off. Buffs
    /// with the least time left are drained first, and a drained buff is set to 0 and queued for
    /// expiry. For example, shields of 30 with 1s left and 50 with 4s left take 60 damage: the
    /// first is drained, and the second absorbs the remaining 30, keeps 20 and returns 0. A shield
    /// equal to the damage is drained and expired.
    /// </summary>
    public int HitShield(int damage)
    {

        if (!HasStatusEffect(StatusEffectMask.Shield))
            return damage;

        // sort by time left. We want to remove the shield of the buff with least time left first


        var sorted = ShieldBuffsSorted((l, r) => Mathf.RoundToInt(Mathf.Sign(l.TimeLeft - r.TimeLeft)));

        Buff buff = null;
        foreach (var current in sorted)
        {

            if (current == null)
                continue;

            buff = current;
            if (buff.Shield > damage)
            {
                buff.Shield -= damage;
                return 0;
            }

            damage -= buff.Shield;
            buff.Shield = 0;
            ExpireBuff(buff.Name);
        }

        return damage;
    }

    private IEnumerable<Buff> ShieldBuffsSorted(Comparison<Buff> comparison)
    {
        var sorted = buffs.Where(buff => buff.Shield > 0).ToList();
        sorted.Sort(comparison);

        return sorted;
    }

    public bool HasBuff(string buffName)
    {
        return buffs.Any(buff => buff.Name == buffName);
    }

    public void Clear()
    {
        // Drops every buff at once, without the OnExpired fx or effects, the stopping of visuals
        // or the status update that ExpireAllBuffs goes through.
        buffs.Clear();
    }

    /// <summary>
    /// Queues every buff and processes the queue at once, so all expiry fx, effects and status
    /// events fire within this call.
    /// </summary>
    public void ExpireAllBuffs()
    {

        for (int i = 0; i < buffs.Count; i++)
        {
            var buff = buffs[i];
            ExpireBuff(buff.Name);

        }

        RemoveExpiredBuffs();
    }
}
