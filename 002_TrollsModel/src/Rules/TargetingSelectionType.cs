/*
 * Selects which candidates a targeting rule picks, from One to Right.
 */
using System;

namespace TrollsModel.Rules
{
    public enum TargetingSelectionType
    {
        One,
        All,
        Random,
        First,
        Left,
        Right
    }
}
