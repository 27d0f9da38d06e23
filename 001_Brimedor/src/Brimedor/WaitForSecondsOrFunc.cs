/*
 * Yield instruction that holds a coroutine until the given seconds of game time pass or an
 * optional condition returns true, whichever comes first.
 */
using UnityEngine;

namespace Brimedor
{    public class WaitForSecondsOrFunc : CustomYieldInstruction {
      private readonly float endTime;
      private readonly System.Func<bool> stopWhenTrue;
       public WaitForSecondsOrFunc(float seconds, System.Func<bool> stopWhenTrue = null) {
         endTime = Time.time + seconds;
        this.stopWhenTrue = stopWhenTrue;
      }
       /// <summary>
       /// With no condition, this is a plain timed wait.
       /// </summary>
       public override bool keepWaiting => Time.time < endTime && (stopWhenTrue == null || !stopWhenTrue());
    }
}
