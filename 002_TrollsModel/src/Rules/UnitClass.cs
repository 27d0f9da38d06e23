/*
 * Unit rank flags; no member is 0, so an empty mask has no name.
 */
using System;

namespace TrollsModel.Rules
{
    [Flags]
    public enum UnitClass
    {
        Normal = 1,
        Elite = 2,
        Boss = 4,
        ViBaMelee = 8,
    }
}
