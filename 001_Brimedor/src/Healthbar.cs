/*
 * Keeps a world-positioned health bar in step with one unit, with a shield segment and a trailing
 * background. After each change, the background eases toward the new health. Assigning Unit sets
 * the side color and resets all fills to full, and Update then refreshes the bar every frame.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class Healthbar : BehaviourExt
{
    private Unit unit;
    [SerializeField, UsedImplicitly]
    private GameObject content;
    [SerializeField, UsedImplicitly]
    private Image healthBackground;
    [UsedImplicitly, SerializeField]
    private Image health;
    [SerializeField, UsedImplicitly]
    private Image shield;
    [UsedImplicitly, SerializeField]
    private Color friendlyColor;
    [UsedImplicitly, SerializeField]
    private Color enemyColor;
    [UsedImplicitly, SerializeField]
    private AnimationCurve backgroundTween;

    private float startTime;
    private float oldHealth = 1.0f;
    private float startHealth = 1.0f;

    public Unit Unit
    {
        private get
        {
            return this.unit;
        }
        set
        {
            this.unit = value;

            if (this.Unit == null)
            {
                return;
            }
            this.health.color = this.Unit.Side == UnitSide.Trolls ? this.friendlyColor : this.enemyColor;

            this.oldHealth = 1.0f;
            this.startHealth = 1.0f;

            this.health.fillAmount = 1.0f;
            this.healthBackground.fillAmount = 1.0f;

            this.UpdateHealthbar();
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        if (this.Unit == null)
        {
            return;
        }
        this.UpdateHealthbar();
    }

    private void UpdateHealthbar()
    {
        int shield = this.Unit.Buffs.Shield;
        int currentHitPoints = this.Unit.HitPoints;
        int maxHitPoints = this.Unit.MaxHitPoints;

        // Shown only when the setting allows it and the unit is alive but hurt, or has a shield.
        // Units at full health or dead hide the bar.
        bool active = LocalSettings.Instance.Healthbars && ((currentHitPoints > 0 && currentHitPoints < maxHitPoints) || shield > 0);
        this.content.SetActive(active);

        if (!active)
        {
            return;
        }

        this.Transform.position = this.Unit.HealthbarPoint.position;

        // The shield is added to the scale. Example: 50 of 100 HP with 25 shield gives max 125,
        // health 0.4 and shield fill 0.6.
        float max = maxHitPoints + shield;
        float health = currentHitPoints / max;
        float shieldFill = (currentHitPoints + shield) / max;

        this.shield.fillAmount = shieldFill;
        // A change in health restarts the tween from wherever the background currently is, so
        // quick repeated hits make it ease on rather than jump.
        if (Mathf.Abs(health - this.oldHealth) > Mathf.Epsilon)
        {
            this.health.fillAmount = health;
            this.oldHealth = health;
            this.startHealth = this.healthBackground.fillAmount;
            this.startTime = Time.time;
        }

        this.healthBackground.fillAmount = Mathf.Lerp(this.startHealth, health, this.backgroundTween.Evaluate(Time.time - this.startTime));
    }
}
