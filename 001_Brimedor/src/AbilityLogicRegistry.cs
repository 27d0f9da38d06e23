/*
 * Maps the logic names used by rules to ability types through a static table built once. Get logs
 * and returns null for a null name; otherwise the lookup goes through a single-argument
 * TryGetValue.
 */
using System;
using System.Collections.Generic;

public class AbilityLogicRegistry
{
    /// <summary>
    /// Uses the default string comparer, so keys must match exactly, including case.
    /// </summary>
    private static readonly Dictionary<string, Type> abilities;

    static AbilityLogicRegistry()
    {
        abilities = new Dictionary<string, Type>()
        {
            { "ActiveCast", typeof(ActiveCastAbility)  },
            { "Attack", typeof(AttackAbility) },
            { "Default", typeof(DefaultAbility)  },
            { "DropUnit", typeof(DropUnitAbility)  },
            { "Leap", typeof(LeapAbility)  },
            { "MoveToPoint", typeof(MoveToPointAbility) },
            { "MoveAhead", typeof(MoveAheadAbility) },
            { "MoveKnockback", typeof(MoveKnockbackAbility) },
			{ "PlayAnimation", typeof(PlayAnimationAbility) },
            { "SwapLane", typeof(SwapLaneAbility) },
            { "SpawnUnit", typeof(SpawnUnitAbility) },
        };
    }

    public static Type Get(string logic)
    {
        if (logic == null)
        {
            Log.ErrorNullRef("Ability", "logic", null);
            return null;
        }

		return abilities.TryGetValue(logic);
    }
}
