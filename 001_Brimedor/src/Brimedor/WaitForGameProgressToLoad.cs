/*
 * Holds a coroutine that yields this object until GameProgress reports that it has loaded.
 */
using UnityEngine;

namespace Brimedor
{
    public class WaitForGameProgressToLoad : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get { return !GameProgress.IsLoaded; }
        }
    }
}
