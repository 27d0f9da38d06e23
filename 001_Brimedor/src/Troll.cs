/*
 * A troll-side unit that always reserves its grid cell. Its update runs only while a stage exists
 * and a fight is on. After the base update, it plays or stops the ready effect to match the AI's
 * active-ability state, kills the troll once its grid x is left of the field, and regenerates
 * health. Deaths are recorded in stage stats before base handling.
 */
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;

public class Troll : Unit
{
    private static readonly string HealthRegenBuffName = "HealthRegenVisual";

    public Effect ReadyEffect;

    private float lastRegenTime;
    private bool isRegenerating;
    private string activeAbilityType;

    public string ActiveAbilityType
    {
        get
        {
            // Looked up from the current level rule on every read; null when that rule or its
            // player part is missing.
            var unitLevelRule = UnitService.GetCurrentUnitLevelRule(UnitRule.Name);
            if (unitLevelRule == null || unitLevelRule.Player == null)
            {
                return null;
            }
            return unitLevelRule.Player.ActiveAbility;
        }
    }

    public TrollAI AI
    {
        get
        {
            return base.AI as TrollAI;
        }
    }

    protected override float GetZ(float gridX, float gridY)
    {
        return ZSorter.GetZ(gridY, (int)this.UnitRule.Layer, (int)gridX + 4);
    }

    public override UnitSide Side { get { return UnitSide.Trolls; } }
    public float MojoCost => this.Rule != null ? this.Rule.MojoCost : 0;
    public bool Unsellable { get { return this.Rule != null && this.Rule.Player != null && this.Rule.Player.Unsellable; } }
    public override bool ReservesGrid { get { return true; } }

    protected override void PausableUpdate()
    {
        if (!Stage.HasInstance() || !Stage.Instance.Fight)
            return;

        base.PausableUpdate();

        if (this.AI.IsActiveAbilityReady)
        {
            if (ReadyEffect != null && ReadyEffect.Prefab && !ReadyEffect.Playing)
                ReadyEffect.Play();
        }
        else
        {
            if (ReadyEffect != null && ReadyEffect.Playing)
                ReadyEffect.Stop();
        }

        // A troll pushed past the field's left edge dies with a splash death.
        if (this.Grid.x < Stage.Instance.TotalField.xMin)
        {
            Debug.Log(this.Grid.x + " < " + Stage.Instance.TotalField.xMin);
            this.Kill(Death.Splash, null, null, false);
        }

        if (this.RegenerationHealthPerSecond > 0)
        {
            this.Regenerate();
        }

    }

    /// <summary>
    /// Heals RegenerationHealthPerSecond at most once per second of stage time. Healing starts only
    /// when health isn't full, the last hit is RegenerationDelay or more in the past, and a second
    /// has passed since the last heal. It stops as soon as health is full or a hit lands, and the
    /// visual buff expires with it. With a delay of 3, a hit at 10 blocks healing until stage time
    /// reaches 13.
    /// </summary>
    private void Regenerate()
    {
        var isHealthFull = Mathf.Approximately(this.HealthPercent, 1f);
        var isRecentHit = Stage.Instance.Time < this.LastHitTime + RegenerationDelay;
        var needsRegenUpdate = Stage.Instance.Time > lastRegenTime + 1f;

        if (isRegenerating)
        {
            if (isHealthFull || isRecentHit) // stop regeneration
            {
                isRegenerating = false;
                Buffs.ExpireBuff(HealthRegenBuffName);
            }
        }
        else if (!isHealthFull && !isRecentHit && needsRegenUpdate)
        {
            isRegenerating = true;
            // The long duration keeps the visual up until ExpireBuff ends it.
            Buffs.ApplyBuff(HealthRegenBuffName, 99999f);
        }

        if (isRegenerating && needsRegenUpdate)
        {
            lastRegenTime = Stage.Instance.Time;
            Heal(this.RegenerationHealthPerSecond);
        }
    }

    protected override void OnDie(DeathArgs args)
    {
        Singleton<StageStats>.Instance.TrollLost(UnitRule);
        base.OnDie(args);
    }
}
