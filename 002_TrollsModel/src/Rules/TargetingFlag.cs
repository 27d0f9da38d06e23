/*
 * Bit flags for targeting highlights and locks, plus named combinations of them.
 */
using System;

namespace TrollsModel.Rules
{
    [Flags]
    public enum TargetingFlag
    {
        HighlightRow = 0x0001,
        HighlightColumn = 0x00002,

        RowLock = 0x0004,
        ColumnLock = 0x0008,
        LaneLock = 0x0010,

        Front = 0x0020,

        /// <summary>
        /// DragTroll and MoveToPosition both equal 0x0003, and DragSpell sets no bits.
        /// </summary>
        DragTroll = HighlightRow | HighlightColumn,
        DragSpell = 0,
        MoveToPosition = HighlightRow | HighlightColumn
    }
}
