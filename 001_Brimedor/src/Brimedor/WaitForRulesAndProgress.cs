/*
 * Holds a yielding coroutine until both Rules and GameProgress have loaded, and exposes the same
 * test statically as Ready and Wait for code that polls.
 */
using UnityEngine;

namespace Brimedor
{
    public class WaitForRulesAndProgress : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get { return Wait; }
        }

        public static bool Wait
        {
            get { return !Ready; }
        }

        public static bool Ready
        {
            get { return Rules.IsLoaded && GameProgress.IsLoaded; }
        }

    }

}
