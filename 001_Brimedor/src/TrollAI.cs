/*
 * Base AI for trolls with one active ability. The ability is chosen at Start by matching an
 * ability rule name to the unit's ActiveAbilityType. OnAbility casts it at a given world position,
 * and each update mirrors its readiness to the animation's cooldown flag.
 */
using UnityEngine;
using TrollsModel.Rules;

public class TrollAI : AI
{
    Ability activeAbility;
    public Troll Unit
    {
        get { return (Troll)base.Unit; }
    }

    public Ability ActiveAbility
    {
        get { return activeAbility; }
    }

    public bool IsActiveAbilityReady
    {
        // Ready means the unit is not stunned, abilities are not disabled, an active ability
        // exists, and that ability itself is ready.
        get { return !Unit.Stunned && !AbilityDisabled && activeAbility != null && activeAbility.IsReady; }
    }

    protected override void Start()
    {
        // base.Start runs first, before AssignSpecialAbility searches the abilities list.
        base.Start();
        AssignSpecialAbility();
    }

    private void AssignSpecialAbility()
    {
        if (Unit != null && !string.IsNullOrEmpty(Unit.ActiveAbilityType))
        {
            // Find returns null when no rule name matches, which leaves no active ability.
            // OnAbility and PausableUpdate then do nothing with it.
            activeAbility = abilities.Find(entry => entry.Rule.Name == Unit.ActiveAbilityType);
        }
    }

    public void OnAbility(Vector2 world)
    {
        if (AbilityDisabled)
        {
            return;
        }
        var abilityArgs = new AbilityArgs
        {
            Position = world,
            Grid = Vector2Helper.ToGrid(world),
        };
        // The cast happens only when the ability is ready and accepts both the world position and
        // its grid conversion.
        if (activeAbility != null && activeAbility.IsReady && activeAbility.IsValid(abilityArgs))
        {
            Cast(activeAbility, abilityArgs);
        }
    }

    public override void PausableUpdate()
    {
        base.PausableUpdate();

        if (activeAbility != null)
        {
            var deactivate = !IsActiveAbilityReady;
            Unit.Settings.PausableAnimation.ActiveAbilityOnCooldown = deactivate;
        }
    }
}
