/*
 * Holds a coroutine that yields this object until Rules has loaded.
 */
using UnityEngine;

namespace Brimedor
{
    public class WaitForRulesToLoad : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get { return !Rules.IsLoaded; }
        }
    }
}
