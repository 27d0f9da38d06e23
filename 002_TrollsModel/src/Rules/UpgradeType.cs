/*
 * Upgrade category flags; None is 0 even though it is declared last.
 */
using System;

namespace TrollsModel.Rules
{
    [Flags]
    public enum UpgradeType
    {
        Unit = 1,
        Spell = 2,
        Building = 4,
        Ultimate = 8,
        None = 0
    }
}
