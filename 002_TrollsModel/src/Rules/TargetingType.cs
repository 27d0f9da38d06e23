/*
 * Lists the nine targeting modes a rule can name, such as Range, Area or Grid.
 */
using System;

namespace TrollsModel.Rules
{
    public enum TargetingType
    {
        Default,
        All,
        RandomOffset,
        TriLane,
        Range,
        Area,
        Self,
        Grid,
        SpellLane
    }
}
